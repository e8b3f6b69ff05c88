// Stand-in for the main app's script: menu from Ixletor.AppV's GET .well-known/frontend, the chosen page in a frame
// (route placeholders filled from the selection), and the postMessage protocol of AppV's MainAppMessageComponent.
const page = document.getElementById('page');
const Results = { 2: 'Abbrechen', 4: 'OK', 8: 'Ja', 16: 'Nein', 32: 'Schließen' }; // DialogResult bits that are buttons
const dialogs = []; // { id, frame, overlay, opener (iframe element), reloadOnClose }
let appV, appVOrigin, current = null, signInStarted = false;

const ids = key => document.getElementById(key).value.split(/[\s,;]+/).map(Number).filter(n => Number.isInteger(n) && n > 0);
const setIds = (key, list) => document.getElementById(key).value = [...new Set(list)].join(', ');
const kindOf = name => /senior|klient/i.test(name) ? 'seniors' : /adress|addr|person|bezug/i.test(name) ? 'addresses' : null;
const placeholders = /\{(\w+)(?::([^}]*))?\}/g;

function post(win, type, data) {
  win?.postMessage(JSON.stringify({ type, data }), appVOrigin);
}

// Fills {SeniorId:int}-style placeholders with the first selected id; returns null when a required one has none.
function fillUrl(template) {
  let missing = false;
  const url = template.replace(placeholders, (m, name, constraint) => {
    const value = kindOf(name) ? ids(kindOf(name))[0] : undefined;
    if (value === undefined && !(constraint || '').endsWith('?')) missing = true;
    return value === undefined ? '' : String(value);
  });
  return missing ? null : appV + url.replace(/\/+$/, '');
}

function show(item) {
  current = item;
  document.querySelectorAll('#menu button').forEach(b => b.classList.toggle('active', b.item === item));
  const url = fillUrl(item.url || '');
  if (url) page.src = url;
  else page.srcdoc = '<p style="font-family:sans-serif">Bitte zuerst links eine Auswahl treffen.</p>';
  if (url) page.removeAttribute('srcdoc');
}

async function loadMenu() {
  const menu = document.getElementById('menu');
  const response = await fetch('frontend', { credentials: 'include' });
  if (!response.ok) {
    menu.textContent = 'Nicht angemeldet.';
    // The sign-in runs inside the frame; once it is back, the frame's load event asks for the menu again.
    if (!signInStarted) { signInStarted = true; page.src = appV; }
    return false;
  }
  const items = await response.json();
  menu.textContent = items.length ? '' : 'Keine Menüpunkte.';
  const groups = new Map(); // menu groups in the order they first appear
  for (const item of items) {
    if (!groups.has(item.group)) {
      groups.set(item.group, menu.appendChild(document.createElement('div')));
      groups.get(item.group).appendChild(document.createElement('h3')).textContent = item.group;
    }
    const button = groups.get(item.group).appendChild(document.createElement('button'));
    button.textContent = item.title;
    button.title = (item.features || []).join(', ');
    button.item = item;
    button.onclick = () => show(item);
  }
  return true;
}

// A changed selection reloads the page when its route uses it; otherwise the page is told about it.
function selectionChanged(key, source) {
  if (!current) return;
  const uses = [...(current.url || '').matchAll(placeholders)].some(m => kindOf(m[1]) === key);
  if (uses) show(current);
  else if (source !== page.contentWindow)
    post(page.contentWindow, key === 'seniors' ? 'SelectedSeniorChangedMsg' : 'SelectedAddrChangedMsg',
      key === 'seniors' ? { seniorIds: ids(key) } : { addressIds: ids(key) });
}

function frameOf(win) {
  if (win === page.contentWindow) return page;
  return dialogs.find(d => d.frame?.contentWindow === win)?.frame ?? null;
}

function openBox(width, height, fullscreen) {
  const overlay = document.body.appendChild(document.createElement('div'));
  overlay.className = 'overlay';
  const box = overlay.appendChild(document.createElement('div'));
  box.className = 'box';
  box.style.width = fullscreen ? '100vw' : (width || '50rem');
  box.style.height = fullscreen ? '100vh' : (height || '');
  return { overlay, box };
}

function close(dialog, result) {
  dialogs.splice(dialogs.indexOf(dialog), 1);
  dialog.overlay.remove();
  post(dialog.opener?.contentWindow, 'DialogResultMsg', { dialogId: dialog.id, result });
  if (dialog.reloadOnClose && dialog.opener) dialog.opener.src = dialog.opener.src;
}

function showUrlDialog(d, source) {
  const { overlay, box } = openBox(d.dialogWidth, d.dialogHeight || '80vh', d.dialogFullscreen);
  const dialog = { id: d.dialogId, overlay, opener: frameOf(source), reloadOnClose: d.dialogReloadOnClose };
  const bar = box.appendChild(document.createElement('div'));
  bar.className = 'bar';
  bar.innerHTML = '<span></span><button title="Schließen">×</button>';
  bar.querySelector('button').onclick = () => close(dialog, 2);
  dialog.frame = box.appendChild(document.createElement('iframe'));
  if (!d.dialogNoPadding) dialog.frame.style.padding = '.5rem';
  dialog.frame.src = d.dialogUrl + (d.dialogUrl.includes('?') ? '&' : '?') + 'DialogId=' + encodeURIComponent(d.dialogId);
  dialogs.push(dialog);
}

function showTextDialog(d, source) {
  const { overlay, box } = openBox(d.dialogWidth || '30rem', d.dialogHeight);
  const dialog = { id: d.dialogId, overlay, opener: frameOf(source) };
  box.appendChild(document.createElement('div')).className = 'bar';
  box.firstChild.textContent = d.title || '';
  box.appendChild(document.createElement('p')).textContent = d.text || '';
  const buttons = box.appendChild(document.createElement('div'));
  buttons.className = 'buttons';
  const bits = Object.keys(Results).map(Number).filter(bit => (d.resultOptions & bit) === bit);
  for (const bit of bits.length ? bits : [4]) {
    const button = buttons.appendChild(document.createElement('button'));
    button.textContent = Results[bit];
    button.onclick = () => close(dialog, bit);
  }
  dialogs.push(dialog);
}

window.addEventListener('message', e => {
  if (e.origin !== appVOrigin) return;
  let msg;
  try { msg = typeof e.data === 'string' ? JSON.parse(e.data) : e.data; } catch { return; }
  const d = msg?.data ?? {};
  switch (msg?.type) {
    case 'ShowUrlDialogMsg': showUrlDialog(d, e.source); break;
    case 'ShowTextDialogMsg': showTextDialog(d, e.source); break;
    case 'DialogCloseSelfMsg': {
      const dialog = dialogs.find(x => x.frame?.contentWindow === e.source);
      if (dialog) close(dialog, d.result);
      break;
    }
    case 'ReturnDataMsg': {
      const list = d.type === 'GetSelectedSeniorsMsg' ? ids('seniors') : d.type === 'GetSelectedAddressesMsg' ? ids('addresses') : null;
      post(e.source, 'ReturnDataMsg', { id: d.id, type: d.type, jsonData: list ? JSON.stringify(list) : '' });
      break;
    }
    case 'SelectedSeniorChangedMsg': setIds('seniors', d.seniorIds || []); selectionChanged('seniors', e.source); break;
    case 'SelectedAddrChangedMsg': setIds('addresses', d.addressIds || []); selectionChanged('addresses', e.source); break;
    case 'ChangeToAddressMsg': setIds('addresses', [d.addressId]); selectionChanged('addresses', e.source); break;
    case 'ShowAddrSelectMsg': if (d.show) document.getElementById('addresses').focus(); break;
    case 'RemoveEntryFromSelectionMsg': {
      const key = d.type === 0 ? 'seniors' : d.type === 2 ? 'addresses' : null; // SelectionType.SeniorId / AdresseId
      if (key) { setIds(key, ids(key).filter(id => id !== d.entryId)); selectionChanged(key, e.source); }
      break;
    }
    case 'KlientCreatedMsg': case 'AdressCreatedMsg': {
      // A create dialog ends with this message instead of closing itself: the new entry becomes the selection.
      const key = msg.type === 'KlientCreatedMsg' ? 'seniors' : 'addresses';
      const dialog = dialogs.find(x => x.frame?.contentWindow === e.source);
      if (dialog) close(dialog, 4); // DialogResult.Ok
      setIds(key, [d.id]);
      selectionChanged(key, null);
      break;
    }
  }
});

for (const key of ['seniors', 'addresses'])
  document.getElementById(key).addEventListener('change', () => selectionChanged(key, null));

let menuLoaded = false;
page.addEventListener('load', async () => { if (signInStarted && !menuLoaded) menuLoaded = await loadMenu(); });

(async () => {
  appV = (await (await fetch('config')).json()).appV;
  appVOrigin = new URL(appV).origin;
  menuLoaded = await loadMenu();
})();
