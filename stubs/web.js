// Stand-in for the web server (socket.io "uzakprogram" / "kontrol" / "BUZZER_WIN" channel),
// for development and tests only. Not the real web server.
//
//   node stubs/web.js [port]          port: argv[2], else $PORT, else 1209
//   KONTROL_MS=10000                  interval of the "kontrol" heartbeat; 0 disables it
//
// Logs one JSON line per event on stdout. Each stdin line "EVENT payload" is emitted to
// every connected client (payload = rest of the line, as a string).
'use strict';
const { Server } = require('socket.io');
const readline = require('readline');

const port = Number(process.argv[2] || process.env.PORT || 1209);
const kontrolMs = Number(process.env.KONTROL_MS ?? 10000);
const log = (o) => process.stdout.write(JSON.stringify(o) + '\n');

// allowEIO3: older (socket.io 2 / Engine.IO 3) clients can connect too.
const io = new Server(port, { allowEIO3: true, cors: { origin: '*' } });
log({ t: 'listen', port, kontrolMs });

io.on('connection', (socket) => {
  log({ t: 'connect', id: socket.id, address: socket.handshake.address, eio: socket.conn.protocol });
  socket.onAny((event, ...args) => {
    log({ t: 'event', id: socket.id, event, data: args.length === 1 ? args[0] : args });
  });
  socket.on('disconnect', (reason) => log({ t: 'disconnect', id: socket.id, reason }));
});

if (kontrolMs > 0) {
  setInterval(() => {
    // Local time as "YYYY-MM-DD HH:MM:SS" (no "T", so JSON.NET-based clients keep it a string).
    const d = new Date(Date.now() - new Date().getTimezoneOffset() * 60000);
    const data = d.toISOString().slice(0, 19).replace('T', ' ');
    io.emit('kontrol', data);
    log({ t: 'emit', event: 'kontrol', data, clients: io.engine.clientsCount });
  }, kontrolMs);
}

readline.createInterface({ input: process.stdin }).on('line', (line) => {
  line = line.replace(/\r$/, '');
  if (!line.trim()) return;
  const sp = line.indexOf(' ');
  const event = sp < 0 ? line : line.slice(0, sp);
  const data = sp < 0 ? '' : line.slice(sp + 1);
  io.emit(event, data);
  log({ t: 'emit', event, data, clients: io.engine.clientsCount });
});
