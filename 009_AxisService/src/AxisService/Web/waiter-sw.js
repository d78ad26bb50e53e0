// The waiter app's service worker: keeps the app's shell (page, manifest, icon) for offline starts and
// always asks the network first; the API under /web/api/ is never cached.
const CACHE = 'waiter-v1';
const SHELL = ['/web/waiter', '/web/waiter.webmanifest', '/web/icon.png'];

self.addEventListener('install', e => e.waitUntil(caches.open(CACHE).then(c => c.addAll(SHELL)).catch(() => {})));

self.addEventListener('fetch', e => {
  const url = new URL(e.request.url);
  if (e.request.method !== 'GET' || url.pathname.startsWith('/web/api/'))
    return;
  e.respondWith(fetch(e.request).then(r => {
    const copy = r.clone();
    caches.open(CACHE).then(c => c.put(e.request, copy));
    return r;
  }).catch(() => caches.match(e.request)));
});
