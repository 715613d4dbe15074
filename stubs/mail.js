// Stand-in for the mail server (SMTP on port 587 with STARTTLS, AUTH LOGIN/PLAIN), for
// development and tests only. Not the real mail server. Any login is accepted.
//
//   node stubs/mail.js [port] [host]   port: argv[2], else $PORT, else 587
//                                      host: argv[3], else $HOST, else 127.0.0.1
//   CERT_DIR=stubs/.cert               where the self-signed certificate is kept
//
// At start it makes a self-signed certificate for 127.0.0.1 with the openssl CLI (unless
// CERT_DIR already holds one) and runs `cert-sync --user cert.pem` so that Mono, run by
// the same user, trusts it. Logs one JSON line per event on stdout.
'use strict';
const fs = require('fs');
const path = require('path');
const { execFileSync } = require('child_process');
const { SMTPServer } = require('smtp-server');

const port = Number(process.argv[2] || process.env.PORT || 587);
const host = process.argv[3] || process.env.HOST || '127.0.0.1';
const certDir = process.env.CERT_DIR || path.join(__dirname, '.cert');
const keyFile = path.join(certDir, 'key.pem');
const certFile = path.join(certDir, 'cert.pem');
const log = (o) => process.stdout.write(JSON.stringify(o) + '\n');

// --- certificate -------------------------------------------------------------------
if (!fs.existsSync(keyFile) || !fs.existsSync(certFile)) {
  fs.mkdirSync(certDir, { recursive: true });
  execFileSync('openssl', ['req', '-x509', '-newkey', 'rsa:2048', '-nodes', '-sha256',
    '-days', '3650', '-keyout', keyFile, '-out', certFile, '-subj', '/CN=127.0.0.1/O=stub ' + Date.now(),
    '-addext', 'subjectAltName=IP:127.0.0.1', '-addext', 'basicConstraints=critical,CA:TRUE'],
    { stdio: 'ignore' });
  log({ t: 'cert', created: certFile });
}
try {
  execFileSync('cert-sync', ['--user', certFile], { stdio: 'ignore' });
  log({ t: 'cert', trusted: certFile, by: 'cert-sync --user' });
} catch (e) {
  log({ t: 'cert', warning: 'cert-sync failed: ' + e.message });
}

// --- minimal MIME decoding (what Mono's SmtpClient sends) -------------------------------
const decodeBytes = (buf, charset) => {
  try { return new TextDecoder(charset || 'utf-8').decode(buf); } catch { return buf.toString('latin1'); }
};
const qpBytes = (s) => Buffer.from(s.replace(/=\r?\n/g, '')
  .replace(/=([0-9A-Fa-f]{2})/g, (_, h) => String.fromCharCode(parseInt(h, 16))), 'latin1');
// =?charset?B?...?= / =?charset?Q?...?= encoded words; whitespace between two words is dropped.
const decodeWords = (s) => s.replace(/\?=\s+=\?/g, '?==?').replace(/=\?([^?]+)\?([BbQq])\?([^?]*)\?=/g,
  (_, cs, enc, txt) => decodeBytes(enc.toUpperCase() === 'B' ? Buffer.from(txt, 'base64')
    : qpBytes(txt.replace(/_/g, ' ')), cs));

function parseHeaders(text) {
  const headers = {};
  for (const line of text.replace(/\r?\n[ \t]+/g, ' ').split(/\r?\n/)) {
    const i = line.indexOf(':');
    if (i > 0) headers[line.slice(0, i).trim().toLowerCase()] = line.slice(i + 1).trim();
  }
  return headers;
}
const param = (value, name) => {
  const m = new RegExp(`;\\s*${name}\\s*=\\s*("([^"]*)"|[^;\\s]+)`, 'i').exec(value || '');
  return m ? (m[2] ?? m[1]) : undefined;
};

// Returns { headers, text, attachments } for a raw message or MIME part.
function parsePart(raw) {
  const split = raw.search(/\r?\n\r?\n/);
  const headers = parseHeaders(split < 0 ? raw : raw.slice(0, split));
  const body = split < 0 ? '' : raw.slice(split).replace(/^\r?\n\r?\n/, '');
  const type = (headers['content-type'] || 'text/plain').split(';')[0].trim().toLowerCase();
  const boundary = param(headers['content-type'], 'boundary');
  if (type.startsWith('multipart/') && boundary) {
    const out = { headers, text: '', attachments: [] };
    const parts = body.split('--' + boundary).slice(1);
    for (const p of parts) {
      if (p.startsWith('--')) break;
      const sub = parsePart(p.replace(/^\r?\n/, ''));
      if (!out.text && sub.text && !sub.isAttachment) out.text = sub.text;
      else if (sub.isAttachment) out.attachments.push(sub.attachment);
      out.attachments.push(...sub.attachments);
    }
    return out;
  }
  const cte = (headers['content-transfer-encoding'] || '').toLowerCase();
  const bytes = cte === 'base64' ? Buffer.from(body.replace(/\s+/g, ''), 'base64')
    : cte === 'quoted-printable' ? qpBytes(body) : Buffer.from(body, 'latin1');
  const disp = headers['content-disposition'] || '';
  const name = param(disp, 'filename') || param(headers['content-type'], 'name');
  if (/^attachment/i.test(disp) || (name && !type.startsWith('text/'))) {
    return { headers, text: '', attachments: [], isAttachment: true,
      attachment: { name: name && decodeWords(name), type, size: bytes.length } };
  }
  return { headers, text: decodeBytes(bytes, param(headers['content-type'], 'charset')), attachments: [] };
}

// --- server ------------------------------------------------------------------------
const server = new SMTPServer({
  secure: false, // plain on connect, upgraded with STARTTLS
  key: fs.readFileSync(keyFile),
  cert: fs.readFileSync(certFile),
  minVersion: 'TLSv1', // Mono 6.8's SmtpClient offers only TLS 1.0 (checked: TLS 1.2-only fails)
  ciphers: 'DEFAULT@SECLEVEL=0',
  authMethods: ['LOGIN', 'PLAIN'],
  allowInsecureAuth: true,
  logger: false,
  onConnect(session, cb) { log({ t: 'connect', remote: session.remoteAddress }); cb(); },
  onAuth(auth, session, cb) {
    log({ t: 'auth', method: auth.method, user: auth.username, tls: !!session.secure });
    cb(null, { user: auth.username });
  },
  onData(stream, session, cb) {
    const chunks = [];
    stream.on('data', (c) => chunks.push(c));
    stream.on('end', () => {
      const raw = Buffer.concat(chunks).toString('latin1');
      let msg;
      try { msg = parsePart(raw); } catch (e) {
        log({ t: 'mail', parseError: e.message, raw });
        return cb(null, 'OK: queued by stub');
      }
      const h = msg.headers;
      log({
        t: 'mail', user: session.user || null, tls: !!session.secure,
        from: session.envelope.mailFrom && session.envelope.mailFrom.address,
        recipients: session.envelope.rcptTo.map((r) => r.address),
        headerFrom: h.from && decodeWords(h.from), headerTo: h.to && decodeWords(h.to),
        subject: decodeWords(h.subject || ''),
        body: msg.text.replace(/\r\n/g, '\n'),
        ...(msg.attachments.length ? { attachments: msg.attachments } : {}),
      });
      cb(null, 'OK: queued by stub');
    });
  },
});
server.on('error', (e) => log({ t: 'error', message: e.message }));
server.listen(port, host, () => log({ t: 'listen', host, port }));
