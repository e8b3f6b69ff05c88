// Page script of Ixletor.AppV: the key filters of the formatted inputs (BIC, IBAN, Versicherungsnummer) and the
// jsfunction helpers TdContextEditForm calls on Escape.

// A key filter returns false to drop the key: BIC and IBAN take letters, digits, spaces and hyphens.
function BicInputHandler(event) { return /^[A-Za-z0-9 -]$/.test(event.key) || event.key.length > 1; }
function IbanInputHandler(event) { return /^[A-Za-z0-9 -]$/.test(event.key) || event.key.length > 1; }
// The Versicherungsnummer takes digits, spaces, dots and hyphens.
function VerNrInputHandler(event) { return /^[0-9 .-]$/.test(event.key) || event.key.length > 1; }

window.jsfunction = {
    // Hands the value being typed to Blazor, whose bindings listen for "change".
    commitInputs: function () {
        const el = document.activeElement;
        if (el && (el.tagName === 'INPUT' || el.tagName === 'TEXTAREA' || el.tagName === 'SELECT'))
            el.dispatchEvent(new Event('change', { bubbles: true }));
    },
    // The browser's own undo of the last edit in the focused field.
    undo: function () { document.execCommand('undo'); }
};

// The custom elements of TdSelect/TdCombobox (el-select, el-autocomplete): the npm package's script, as the CDN script is not reachable.
import(new URL('lib/tailwindplus-elements/index.js', document.baseURI).href);
