// Bridge between an Ixletor.AppV page and the main app that shows it in a frame (module of MainAppMessageComponent): messages from the main app go to
// MainAppMessageComponent.GotMessage, messages to it go to the parent window; clicks on elements with
// data-commandid (DialogUrlHelper) become ShowUrlDialogMsg / SelectedAddrChangedMsg.
let dotNetHelper = null;
let origin = null;
let gotMessage = null;

function send(type, data) {
    MessageHelpers.sendMessageToParent(JSON.stringify({ type, data, timestamp: Date.now() }));
}

function onMessage(event) {
    if (event.origin !== origin || !gotMessage) return;
    gotMessage(typeof event.data === 'string' ? event.data : JSON.stringify(event.data));
}

function onClick(event) {
    const el = event.target.closest && event.target.closest('[data-commandid]');
    if (!el) return;
    if (el.dataset.commandid === 'ShowUrlDialog') {
        send('ShowUrlDialogMsg', {
            dialogId: crypto.randomUUID(), dialogUrl: el.dataset.dialogUrl, resultOptions: 0,
            dialogWidth: el.dataset.dialogWidth || null, dialogHeight: el.dataset.dialogHeight || null,
            dialogNoPadding: el.dataset.dialogNopadding === 'true', dialogFullscreen: false, dialogReloadOnClose: true
        });
    } else if (el.dataset.commandid === 'SelectedAddrChanged') {
        send('SelectedAddrChangedMsg', { addressIds: JSON.parse(el.dataset.addressIds || '[]') });
    }
}

export const MessageHelpers = {
    setDotNetHelper(helper) { dotNetHelper = helper; },
    clearDotNetHelper() {
        dotNetHelper = null;
        gotMessage = null;
        window.removeEventListener('message', onMessage);
        document.removeEventListener('click', onClick);
    },
    registerGotMessage() {
        gotMessage = message => dotNetHelper && dotNetHelper.invokeMethodAsync('GotMessage', message);
    },
    addMessageListener(mainAppOrigin) {
        origin = mainAppOrigin;
        window.addEventListener('message', onMessage);
        document.addEventListener('click', onClick);
    },
    sendMessageToParent(message) {
        if (origin && window.parent !== window) window.parent.postMessage(message, origin);
    }
};
