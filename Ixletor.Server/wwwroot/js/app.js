// Page functions Ixletor.App calls through IJSRuntime or from inline handlers.

// Key filters of the input components: a false return drops the key.
window.BicInputHandler = e => /^[A-Za-z0-9]$/.test(e.key);
window.IbanInputHandler = e => /^[A-Za-z0-9 ]$/.test(e.key);
window.VerNrInputHandler = e => /^[0-9 .\-]$/.test(e.key);

// InputDataList's combobox: read / set the text of the fluent-combobox element.
window.getValueFromFluentCombobox = el => (el && el.value) || "";
window.setValueOnFluentCombobox = (el, text) => { if (el) el.value = text; return text; };

window.jsfunction = {
    // Blurs the focused input so its change event reaches the server before Escape is handled.
    commitInputs: () => { const a = document.activeElement; if (a && a.blur && /INPUT|TEXTAREA|SELECT/.test(a.tagName)) { a.blur(); a.focus(); } },
    undo: () => document.execCommand("undo"),
};

// Textareas named or id'd so grow with their text.
window.inittextarea = name => {
    document.querySelectorAll(`textarea#${name}, textarea[name="${name}"]`).forEach(t => {
        const fit = () => { t.style.height = "auto"; t.style.height = t.scrollHeight + "px"; };
        t.addEventListener("input", fit); fit();
    });
    return null;
};

// Drag and drop from the selection panels: the dragged key (2-letter prefix + id) is kept here,
// the drop targets accept it when .NET's CanDrop agrees on the prefix.
window.dd = {
    key: "",
    dragstart_handler: (e, key) => { window.dd.key = key; e.dataTransfer.setData("text/plain", key); e.dataTransfer.effectAllowed = "copy"; },
    dragenter_handler: (e, allowed) => {
        window.dd.allowed = (window.dd.key || "").substring(0, 2).toLowerCase() === (allowed || "").toLowerCase();
        if (window.dd.allowed) e.preventDefault();
    },
    dragover_handler: e => { if (window.dd.allowed) { e.preventDefault(); e.dataTransfer.dropEffect = "copy"; } },
    getkey: () => window.dd.key,
};
