// Stand-in for the SMS gateway (GET /index.php?numara=..&mesaj=..) and the voice-call API
// (GET /api/cagri?..., which the program requests as "//api/cagri"), for development and
// tests only. Not the real gateways.
//
//   node stubs/gateway.js [port] [host]   port: argv[2], else $PORT, else 9090
//                                         host: argv[3], else $HOST, else 127.0.0.1
//
// Logs one JSON line per request on stdout and answers 200 with a JSON echo of it.
'use strict';
const http = require('http');

const port = Number(process.argv[2] || process.env.PORT || 9090);
const host = process.argv[3] || process.env.HOST || '127.0.0.1';
const log = (o) => process.stdout.write(JSON.stringify(o) + '\n');

const server = http.createServer((req, res) => {
  // req.url is split by hand: new URL("//api/cagri", base) would read "api" as a host name.
  const q = req.url.indexOf('?');
  const rawPath = q < 0 ? req.url : req.url.slice(0, q);
  const path = rawPath.replace(/\/{2,}/g, '/'); // "//api/cagri" -> "/api/cagri"
  const query = Object.fromEntries(new URLSearchParams(q < 0 ? '' : req.url.slice(q + 1))); // decoded
  const kind = path === '/index.php' ? 'sms' : path === '/api/cagri' ? 'call' : 'other';
  const entry = { t: 'request', kind, method: req.method, rawPath, path, query };
  log(entry);
  res.writeHead(200, { 'Content-Type': 'application/json; charset=utf-8' });
  res.end(JSON.stringify({ ok: true, kind, path, query }));
});
server.listen(port, host, () => log({ t: 'listen', host, port }));
