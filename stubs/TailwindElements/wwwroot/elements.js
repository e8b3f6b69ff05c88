// Stand-in for the Tailwind Plus Elements library: only el-select and el-autocomplete with el-options / el-option, as Ixletor.AppV's TdSelect and TdCombobox render them.
const css = new CSSStyleSheet();
css.replaceSync(`el-select,el-autocomplete{display:block;position:relative}
el-autocomplete>button{position:absolute;top:0;bottom:0;right:0;display:flex;align-items:center;padding:0 .5rem;border:0;background:none}
el-options[popover]:popover-open{display:block;position:fixed;inset:auto;margin:0;box-sizing:border-box;max-height:15rem;overflow:auto;background:#fff;border:1px solid #d1d5db;border-radius:6px;box-shadow:0 4px 12px rgba(0,0,0,.15);padding:4px 0}
el-option{display:block;padding:.35rem .75rem;cursor:default;white-space:nowrap;overflow:hidden;text-overflow:ellipsis}
el-option[hidden]{display:none}
el-option:hover,el-option[aria-selected=true]{background:#e5e7eb}`);
document.adoptedStyleSheets = [...document.adoptedStyleSheets, css];

// Shared part: the el-options popover below the element, opened by its button, closed by Escape, Tab or a press outside.
class Picker extends HTMLElement {
    connectedCallback() {
        if (!this._wired) {
            this._wired = true;
            this.addEventListener('click', e => this.clicked(e));
            this.addEventListener('keydown', e => this.key(e));
            // The Escape that closed the list is used up: its keyup does not reach the form around it.
            this.addEventListener('keyup', e => { if (e.key === 'Escape' && this._esc) { this._esc = false; e.stopPropagation(); } });
            // Keeps the focus in the input/button while an option is pressed.
            this.addEventListener('mousedown', e => { if (e.target.closest('el-options')) e.preventDefault(); });
            this.wire?.();
        }
        this._out = e => { if (!this.contains(e.target)) this.close(); };
        this._move = () => { if (this.isOpen()) this.place(); };
        document.addEventListener('pointerdown', this._out);
        document.addEventListener('scroll', this._move, true);
    }
    disconnectedCallback() {
        document.removeEventListener('pointerdown', this._out);
        document.removeEventListener('scroll', this._move, true);
    }
    get list() { return this.querySelector('el-options'); }
    opts() { return [...(this.list?.querySelectorAll('el-option') ?? [])].filter(o => !o.hidden); }
    isOpen() { return !!this.list?.matches(':popover-open'); }
    open() {
        const l = this.list, os = this.opts();
        if (!l || !os.length) return this.close();
        if (!this.isOpen()) { l.popover = 'manual'; l.showPopover(); }
        this.place();
        this._act = os.find(o => o.getAttribute('value') === this.current());
        this.mark();
    }
    close() { if (this.isOpen()) this.list.hidePopover(); }
    // anchor "bottom start|end": under the element, left or right edges aligned, at least as wide as it.
    place() {
        const l = this.list, r = this.getBoundingClientRect();
        l.style.setProperty('--button-width', r.width + 'px');
        l.style.setProperty('--input-width', r.width + 'px');
        l.style.minWidth = r.width + 'px';
        const h = l.offsetHeight, below = r.bottom + 4 + h <= innerHeight || r.top < h + 4;
        l.style.top = (below ? r.bottom + 4 : r.top - 4 - h) + 'px';
        l.style.left = ((l.getAttribute('anchor') ?? '').includes('end') ? r.right - l.offsetWidth : r.left) + 'px';
    }
    mark() {
        for (const o of this.list.querySelectorAll('el-option')) o.setAttribute('aria-selected', o === this._act);
        this._act?.scrollIntoView({ block: 'nearest' });
    }
    clicked(e) {
        const o = e.target.closest('el-option');
        if (o) return this.pick(o);
        if (e.target.closest('button')) this.toggle();
    }
    key(e) {
        const k = e.key, os = this.opts();
        if (k === 'Escape' && this.isOpen()) { e.preventDefault(); e.stopPropagation(); this._esc = true; this.close(); }
        else if (k === 'Tab') this.close();
        else if (k === 'ArrowDown' || k === 'ArrowUp') {
            e.preventDefault();
            if (!this.isOpen()) return this.toggle();
            const i = os.indexOf(this._act) + (k === 'ArrowDown' ? 1 : -1);
            this._act = os[Math.max(0, Math.min(os.length - 1, i))];
            this.mark();
        }
        else if (k === 'Enter' && this.isOpen() && this._act) { e.preventDefault(); this.pick(this._act); }
    }
}

// el-select: its value attribute is the chosen option's value; a choice sets the value property and fires change.
class ElSelect extends Picker {
    static observedAttributes = ['value'];
    attributeChangedCallback() { this._v = null; }
    get value() { return this._v ?? this.getAttribute('value') ?? ''; }
    set value(v) { this._v = v; }
    current() { return this.value; }
    toggle() { this.isOpen() ? this.close() : this.open(); }
    pick(o) {
        this.close();
        this.querySelector('button')?.focus();
        const v = o.getAttribute('value') ?? '';
        if (v === this.value) return;
        this.value = v;
        this.dispatchEvent(new Event('input', { bubbles: true }));
        this.dispatchEvent(new Event('change', { bubbles: true }));
    }
}

// el-autocomplete: typing in its input filters the options; a choice writes the option's value into the input and fires change.
class ElAutocomplete extends Picker {
    get input() { return this.querySelector('input'); }
    current() { return this.input?.value ?? ''; }
    wire() { this.addEventListener('input', e => { if (e.target === this.input) { this.filter(this.input.value); this.open(); } }); }
    filter(t) {
        t = t.toLowerCase();
        for (const o of this.list?.querySelectorAll('el-option') ?? [])
            o.hidden = !!t && !o.textContent.toLowerCase().includes(t) && !(o.getAttribute('value') ?? '').toLowerCase().includes(t);
    }
    toggle() {
        if (this.isOpen()) return this.close();
        this.filter('');
        this.open();
        this.input?.focus();
    }
    pick(o) {
        this.close();
        const i = this.input;
        i.focus();
        if (i.value === o.getAttribute('value')) return;
        i.value = o.getAttribute('value') ?? '';
        i.dispatchEvent(new Event('change', { bubbles: true }));
    }
}

customElements.get('el-select') || customElements.define('el-select', ElSelect);
customElements.get('el-autocomplete') || customElements.define('el-autocomplete', ElAutocomplete);
