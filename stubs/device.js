// Stand-in for a GPS tracking device, for development and tests only. Not a real device.
//
//   node stubs/device.js [host=127.0.0.1] [port=7569]
//   GAP_MS=100     pause between two sent lines, so each arrives as its own message
//   LINGER_MS=2000 how long to stay connected after stdin ends (to see replies)
//
// Connects over TCP and sends each stdin line as one message (the line's bytes, without
// the newline). Logs one JSON line per event on stdout: connect, send, recv, close, error.
'use strict';
const net = require('net');
const readline = require('readline');

const host = process.argv[2] || '127.0.0.1';
const port = Number(process.argv[3] || 7569);
const gapMs = Number(process.env.GAP_MS ?? 100);
const lingerMs = Number(process.env.LINGER_MS ?? 2000);
const log = (o) => process.stdout.write(JSON.stringify(o) + '\n');

const queue = [];
let connected = false, sending = false, stdinDone = false;

const sock = net.connect(port, host, () => {
  connected = true;
  log({ t: 'connect', host, port, local: sock.localPort });
  pump();
});
sock.on('data', (buf) => {
  const data = buf.toString('latin1');
  // Non-printable bytes are shown as hex as well.
  log(/[^\x20-\x7e\r\n\t]/.test(data) ? { t: 'recv', data, hex: buf.toString('hex') } : { t: 'recv', data });
});
sock.on('error', (e) => { log({ t: 'error', message: e.message }); process.exitCode = 1; });
sock.on('close', () => { log({ t: 'close' }); process.exit(); });

function pump() {
  if (!connected || sending) return;
  if (!queue.length) {
    if (stdinDone) setTimeout(() => sock.end(), lingerMs);
    return;
  }
  sending = true;
  const line = queue.shift();
  sock.write(Buffer.from(line, 'latin1'));
  log({ t: 'send', data: line });
  setTimeout(() => { sending = false; pump(); }, gapMs);
}

process.stdin.setEncoding('latin1'); // keep the line's bytes as they are
readline.createInterface({ input: process.stdin })
  .on('line', (line) => { line = line.replace(/\r$/, ''); if (line) { queue.push(line); pump(); } })
  .on('close', () => { stdinDone = true; pump(); });
