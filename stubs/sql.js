// Stand-in for SQL Server, for this project's development and tests only. It is NOT a database:
// it speaks just enough TDS (7.x, no encryption) for System.Data.SqlClient to log in and run
// commands, answers SELECTs from the rows in seed.json, and logs every other command without
// applying it.
//
//   node stubs/sql.js [port] [host]   port: argv[2], else $PORT, else 1433
//                                     host: argv[3], else $HOST, else 127.0.0.1
//   SEED=stubs/seed.json              seed file; re-read whenever it changes on disk
//
// A command whose text (after leading whitespace and comments) starts with SELECT returns every
// row of the seed table named by its first FROM (db./schema./[brackets] stripped), keeping only
// the rows whose column equals each named parameter of the same name (@IMEI -> IMEI; parameters
// that name no column are ignored). Unknown table: no result set, 0 rows. Every other batch,
// sp_executesql statement and stored-procedure call is logged and reports 1 row affected.
// Logs one JSON line per event on stdout: listen, login, select, batch, exec, tran, error.
'use strict';
const net = require('net');
const fs = require('fs');
const path = require('path');

const port = Number(process.argv[2] || process.env.PORT || 1433);
const host = process.argv[3] || process.env.HOST || '127.0.0.1';
const seedFile = process.env.SEED || path.join(__dirname, 'seed.json');
const log = (o) => process.stdout.write(JSON.stringify(o) + '\n');

// --- seed ------------------------------------------------------------------------------------
let seed = {}, seedMtime = 0;
function tables() {
  try {
    const m = fs.statSync(seedFile).mtimeMs;
    if (m !== seedMtime) { seedMtime = m; seed = JSON.parse(fs.readFileSync(seedFile, 'utf8')); }
  } catch (e) { log({ t: 'error', where: 'seed', msg: e.message }); }
  return seed;
}
const findKey = (obj, name) => Object.keys(obj).find((k) => k.toLowerCase() === name.toLowerCase());

// Seed datetimes are wall-clock times (like SQL Server's datetime): "2026-01-01T10:00:00", or
// "NOW" / "NOW-5m" / "NOW+2d" (units s m h d) relative to the local clock. Returned as
// milliseconds since 1970 of that wall-clock time read as UTC.
function wallMs(v) {
  const localWall = (d) => d.getTime() - d.getTimezoneOffset() * 60000;
  const now = /^NOW(?:\s*([+-])\s*(\d+(?:\.\d+)?)\s*([smhd]))?$/i.exec(v);
  if (now) {
    const unit = now[1] ? { s: 1e3, m: 6e4, h: 36e5, d: 864e5 }[now[3].toLowerCase()] : 0;
    return localWall(new Date(Date.now() + (now[1] === '-' ? -1 : 1) * (now[2] || 0) * unit));
  }
  const p = /^(\d{4})-(\d\d)-(\d\d)(?:[T ](\d\d):(\d\d)(?::(\d\d)(?:\.(\d{1,3})\d*)?)?)?$/.exec(v);
  if (p) return Date.UTC(+p[1], p[2] - 1, +p[3],
    +(p[4] || 0), +(p[5] || 0), +(p[6] || 0), +(p[7] || '0').padEnd(3, '0'));
  const d = new Date(v);
  if (isNaN(d)) throw new Error('bad datetime in seed: ' + v);
  return localWall(d);
}
const isoWall = (ms) => new Date(ms).toISOString().slice(0, 23); // no zone, like the DB value

// --- byte helpers ----------------------------------------------------------------------------
const u8 = (v) => Buffer.from([v & 255]);
const u16 = (v) => { const b = Buffer.alloc(2); b.writeUInt16LE(v); return b; };
const i32 = (v) => { const b = Buffer.alloc(4); b.writeInt32LE(v); return b; };
const u64 = (v) => { const b = Buffer.alloc(8); b.writeBigUInt64LE(BigInt(v)); return b; };
const be32 = (v) => { const b = Buffer.alloc(4); b.writeUInt32BE(v >>> 0); return b; };
const ucs2 = (s) => Buffer.from(s, 'utf16le');
const bvar = (s) => Buffer.concat([u8(s.length), ucs2(s)]);   // B_VARCHAR (length in chars)
const usvar = (s) => Buffer.concat([u16(s.length), ucs2(s)]); // US_VARCHAR
const cat = (...a) => Buffer.concat(a.flat());
const tok16 = (t, body) => cat(u8(t), u16(body.length), body); // token with USHORT length
const COLLATION = Buffer.from([0x09, 0x04, 0xd0, 0x00, 0x34]);  // SQL_Latin1_General_CP1_CI_AS

class Reader {
  constructor(b, p = 0) { this.b = b; this.p = p; }
  need(n) { if (this.p + n > this.b.length) throw new Error('message truncated at byte ' + this.p); }
  bytes(n) { this.need(n); this.p += n; return this.b.subarray(this.p - n, this.p); }
  u8() { return this.bytes(1)[0]; }
  u16() { return this.bytes(2).readUInt16LE(0); }
  u32() { return this.bytes(4).readUInt32LE(0); }
  ucs2(n) { return this.bytes(2 * n).toString('utf16le'); }
  bvar() { return this.ucs2(this.u8()); }
  usvar() { return this.ucs2(this.u16()); }
  more() { return this.p < this.b.length; }
}

// --- tokens (server -> client) ---------------------------------------------------------------
const DONE = 0xfd, DONEPROC = 0xfe, DONEINPROC = 0xff;
const MORE = 0x1, ERR = 0x2, COUNT = 0x10, ATTN = 0x20, SELECT_CMD = 0xc1;
const done = (c, tok, status, cmd, n) => cat(u8(tok), u16(status), u16(cmd), c.wide ? u64(n) : i32(n));
const envStr = (type, nv, ov) => tok16(0xe3, cat(u8(type), bvar(nv), bvar(ov)));
const envBin = (type, nv, ov) => tok16(0xe3, cat(u8(type), u8(nv.length), nv, u8(ov.length), ov));
const errorTok = (c, num, msg) => tok16(0xaa, cat(i32(num), u8(1), u8(16), usvar(msg.slice(0, 4000)),
  bvar('sqlstub'), bvar(''), c.wide ? i32(1) : u16(1)));
const RETURNSTATUS0 = cat(u8(0x79), i32(0));

// Result column types: nullable TDS types, so NULL works for every one of them.
const withLen = (n, write) => (v) => { const b = Buffer.alloc(n + 1); b[0] = n; write(b, v); return b; };
const COLTYPES = {
  int: { ti: Buffer.from([0x26, 4]), enc: withLen(4, (b, v) => b.writeInt32LE(Number(v) | 0, 1)) },
  bigint: { ti: Buffer.from([0x26, 8]), // digit strings keep all 64 bits
    enc: withLen(8, (b, v) => b.writeBigInt64LE(BigInt(/^-?\d+$/.test(v) ? v : Math.trunc(v)), 1)) },
  float: { ti: Buffer.from([0x6d, 8]), enc: withLen(8, (b, v) => b.writeDoubleLE(Number(v), 1)) },
  bit: { ti: Buffer.from([0x68, 1]), enc: withLen(1, (b, v) => { b[1] = truthy(v) ? 1 : 0; }) },
  datetime: { ti: Buffer.from([0x6f, 8]), enc: withLen(8, (b, v) => { // days since 1900, 1/300 s since midnight
    const ms = wallMs(String(v)), day = Math.floor(ms / 864e5), ticks = Math.round((ms - day * 864e5) * 0.3);
    b.writeInt32LE(day + 25567 + (ticks >= 25920000 ? 1 : 0), 1); b.writeUInt32LE(ticks >= 25920000 ? 0 : ticks, 5);
  }) },
  nvarchar: { ti: cat(u8(0xe7), u16(8000), COLLATION), // nvarchar(4000)
    enc: (v) => { const s = ucs2(String(v).slice(0, 4000)); return cat(u16(s.length), s); } },
};
const NULLS = { nvarchar: u16(0xffff) }; // every other type: a zero length byte
const truthy = (v) => v === true || v === 1 || /^(1|true)$/i.test(String(v));

// --- values (client -> server) ---------------------------------------------------------------
const FIXED = { 0x1f: 0, 0x30: 1, 0x32: 1, 0x34: 2, 0x38: 4, 0x3a: 4, 0x3b: 4, 0x3c: 8, 0x3d: 8, 0x3e: 8, 0x7a: 4,
  0x7f: 8 }; // type -> byte size
const BYTELEN = [0x24, 0x26, 0x68, 0x6d, 0x6e, 0x6f, 0x25, 0x27, 0x2d, 0x2f, 0x37, 0x3f, 0x6a, 0x6c];
const USHORTLEN = [0xa5, 0xa7, 0xad, 0xaf, 0xe7, 0xef];
const WITH_COLLATION = [0xa7, 0xaf, 0xe7, 0xef, 0x23, 0x63];

function readTypeInfo(r) {
  const t = r.u8(), ti = { t };
  if (t in FIXED) ti.size = 0;
  else if (BYTELEN.includes(t)) {
    ti.size = 1; r.u8(); // max length
    if ([0x37, 0x3f, 0x6a, 0x6c].includes(t)) { r.u8(); ti.scale = r.u8(); } // decimal: precision, scale
  }
  else if (t === 0x28) ti.size = 1; // date
  else if (t >= 0x29 && t <= 0x2b) { ti.size = 1; ti.scale = r.u8(); } // time, datetime2, datetimeoffset
  else if (USHORTLEN.includes(t)) ti.size = r.u16() === 0xffff ? 'plp' : 2;
  else if ([0x22, 0x23, 0x63].includes(t)) { ti.size = 4; r.u32(); } // image, text, ntext
  else if (t === 0xf1) { ti.size = 'plp'; if (r.u8()) { r.bvar(); r.bvar(); r.usvar(); } } // xml
  else if (t === 0xf3) { ti.size = 'tvp'; readTvpMeta(r, ti); }
  else throw new Error('unsupported parameter type 0x' + t.toString(16));
  if (WITH_COLLATION.includes(t)) r.bytes(5);
  return ti;
}

// TVP: TVP_TYPENAME, TVP_COLMETADATA (or TVP_NULL 0xFFFF), optional ordering tokens, TVP_END.
function readTvpMeta(r, ti) {
  r.bvar(); const schema = r.bvar(), name = r.bvar();
  ti.name = schema ? schema + '.' + name : name;
  const n = r.u16();
  ti.cols = [];
  ti.isNull = n === 0xffff;
  for (let i = 0; !ti.isNull && i < n; i++) {
    r.u32(); const flags = r.u16(), cti = readTypeInfo(r);
    ti.cols.push({ flags, ti: cti, name: r.bvar() });
  }
  for (let k; (k = r.u8()) !== 0;) {
    if (k === 0x10) r.bytes(3 * r.u16());      // TVP_ORDER_UNIQUE
    else if (k === 0x11) r.bytes(2 * r.u16()); // TVP_COLUMN_ORDERING
    else throw new Error('bad TVP metadata token 0x' + k.toString(16));
  }
}

function readValue(r, ti) {
  if (ti.size === 'tvp') {
    const named = ti.cols.length > 0 && ti.cols.every((c) => c.name), rows = [];
    for (let k; (k = r.u8()) !== 0;) {
      if (k !== 1) throw new Error('bad TVP row token 0x' + k.toString(16));
      const vals = ti.cols.map((c) => (c.flags & 0x200 ? '<default>' : readValue(r, c.ti))); // fDefault: not sent
      rows.push(named ? Object.fromEntries(ti.cols.map((c, i) => [c.name, vals[i]])) : vals);
    }
    return { tvp: ti.name, rows: ti.isNull ? null : rows };
  }
  let b;
  if (ti.size === 'plp') {
    const total = r.bytes(8).readBigUInt64LE(0);
    if (total === 0xffffffffffffffffn) return null;
    const parts = [];
    for (let n; (n = r.u32()) !== 0;) parts.push(r.bytes(n));
    b = Buffer.concat(parts);
  } else if (ti.size === 0) b = r.bytes(FIXED[ti.t]);
  else {
    const n = ti.size === 1 ? r.u8() : ti.size === 2 ? r.u16() : r.u32();
    const isNull = ti.size === 1 ? n === 0 && ![0x25, 0x27, 0x2d, 0x2f].includes(ti.t) // legacy char/binary: empty
      : n === (ti.size === 2 ? 0xffff : 0xffffffff);
    if (isNull) return null;
    b = r.bytes(n);
  }
  return decode(ti, b);
}

const d0001 = (days, ms) => (days - 719162) * 864e5 + ms; // days since 0001-01-01 -> epoch ms
function decode({ t, scale }, b) {
  const L = b.length;
  switch (t) {
    case 0x1f: return null;
    case 0x30: case 0x32: case 0x34: case 0x38: case 0x7f: case 0x26: case 0x68:
      if (t === 0x32 || t === 0x68) return b[0] !== 0;
      if (L === 8) { const v = b.readBigInt64LE(0); return Number.isSafeInteger(Number(v)) ? Number(v) : v.toString(); }
      return L === 1 ? b[0] : L === 2 ? b.readInt16LE(0) : b.readInt32LE(0);
    case 0x3b: case 0x3e: case 0x6d: return L === 4 ? b.readFloatLE(0) : b.readDoubleLE(0);
    case 0x3c: case 0x7a: case 0x6e: // money
      return (L === 4 ? b.readInt32LE(0) : b.readInt32LE(0) * 2 ** 32 + b.readUInt32LE(4)) / 1e4;
    case 0x3d: case 0x3a: case 0x6f: // datetime / smalldatetime
      return isoWall(L === 4 ? (b.readUInt16LE(0) - 25567) * 864e5 + b.readUInt16LE(2) * 6e4
        : (b.readInt32LE(0) - 25567) * 864e5 + Math.round(b.readUInt32LE(4) / 0.3));
    case 0x37: case 0x3f: case 0x6a: case 0x6c: { // decimal: sign byte, then little-endian integer
      let v = 0n;
      for (let i = L - 1; i >= 1; i--) v = (v << 8n) + BigInt(b[i]);
      return (b[0] ? 1 : -1) * Number(v) / 10 ** scale;
    }
    case 0x24: { const h = b.toString('hex'); const sw = (s) => s.match(/../g).reverse().join('');
      return `${sw(h.slice(0, 8))}-${sw(h.slice(8, 12))}-${sw(h.slice(12, 16))}-${h.slice(16, 20)}-${h.slice(20)}`; }
    case 0x28: return isoWall(d0001(b.readUIntLE(0, 3), 0)).slice(0, 10);
    case 0x29: case 0x2a: case 0x2b: {
      const tl = L - (t === 0x2a ? 3 : t === 0x2b ? 5 : 0), ms = b.readUIntLE(0, tl) / 10 ** (scale - 3);
      if (t === 0x29) return isoWall(ms).slice(11);
      const wall = d0001(b.readUIntLE(tl, 3), ms);
      if (t === 0x2a) return isoWall(wall);
      const off = b.readInt16LE(tl + 3), a = Math.abs(off);
      const hhmm = String(a / 60 | 0).padStart(2, '0') + ':' + String(a % 60).padStart(2, '0');
      return isoWall(wall + off * 6e4) + (off < 0 ? '-' : '+') + hhmm;
    }
    case 0xe7: case 0xef: case 0x63: case 0xf1: return b.toString('utf16le');
    case 0xa7: case 0xaf: case 0x23: case 0x27: case 0x2f: return b.toString('latin1');
    default: return '0x' + b.toString('hex');
  }
}

// --- commands --------------------------------------------------------------------------------
const PROCS = ['', 'sp_cursor', 'sp_cursoropen', 'sp_cursorprepare', 'sp_cursorexecute', 'sp_cursorprepexec',
  'sp_cursorunprepare', 'sp_cursorfetch', 'sp_cursoroption', 'sp_cursorclose', 'sp_executesql', 'sp_prepare',
  'sp_execute', 'sp_prepexec', 'sp_prepexecrpc', 'sp_unprepare'];
const stripLead = (s) => s.replace(/^(?:\s+|--[^\n]*(?:\n|$)|\/\*[\s\S]*?\*\/)*/, '');

function sameValue(type, a, b) {
  if (a == null || b == null) return false; // SQL: "= NULL" matches nothing
  if (type === 'nvarchar') return String(a).toLowerCase() === String(b).toLowerCase();
  if (type === 'datetime') {
    try { return wallMs(String(a)) === wallMs(String(b).replace(/[+-]\d\d:\d\d$|Z$/, '')); } catch { return false; }
  }
  const num = (v) => (typeof v === 'boolean' ? +v : Number(v));
  return num(a) === num(b);
}

// One statement (SQL batch text or sp_executesql). inProc: inside an RPC, so DONEINPROC.
function statement(c, text, params, inProc) {
  const body = stripLead(text), tok = inProc ? DONEINPROC : DONE, st = inProc ? MORE : 0;
  if (!/^select\b/i.test(body)) {
    log({ t: 'batch', text: text.trim(), params });
    return done(c, tok, st | COUNT, 0, 1);
  }
  const m = /\bFROM\s+(?:\[?\w*\]?\s*\.\s*)*\[?(\w+)\]?/i.exec(body);
  const all = tables(), key = m && findKey(all, m[1]);
  if (!key) {
    log({ t: 'select', table: m ? m[1] : null, unknown: true, params, rows: 0, text: text.trim() });
    return done(c, tok, st | COUNT, SELECT_CMD, 0);
  }
  const { columns = {}, rows = [] } = all[key], names = Object.keys(columns);
  let out = rows;
  for (const [p, v] of Object.entries(params)) {
    const col = findKey(columns, p.replace(/^@/, ''));
    if (col) out = out.filter((row) => sameValue(columns[col], row[col], v));
  }
  const parts = [u8(0x81), u16(names.length)];
  for (const n of names) {
    if (!COLTYPES[columns[n]]) throw new Error(`seed ${key}.${n}: unknown type "${columns[n]}"`);
    parts.push(c.wide ? i32(0) : u16(0), u16(0x0001), COLTYPES[columns[n]].ti, bvar(n)); // flags: nullable
  }
  for (const row of out) {
    parts.push(u8(0xd1));
    for (const n of names) {
      const v = row[n], type = columns[n];
      parts.push(v == null ? NULLS[type] || u8(0) : COLTYPES[type].enc(v));
    }
  }
  log({ t: 'select', table: key, params, rows: out.length });
  return cat(parts, done(c, tok, st | COUNT, SELECT_CMD, out.length));
}

// RPC request: one or more calls, separated by 0x80 (0xFF/0xFE on older TDS).
function rpc(c, r) {
  const calls = [];
  while (r.more()) {
    const n = r.u16(), id = n === 0xffff ? r.u16() : -1;
    const proc = id >= 0 ? PROCS[id] || 'procid:' + id : r.ucs2(n);
    r.u16(); // option flags
    const params = [];
    while (r.more() && ![0x80, 0xff, 0xfe].includes(r.b[r.p])) {
      const name = r.bvar(); r.u8(); // status flags
      params.push([name, readValue(r, readTypeInfo(r))]);
    }
    if (r.more()) r.p++;
    calls.push({ proc, params });
  }
  return calls.map(({ proc, params }, i) => {
    const last = i === calls.length - 1;
    let res;
    if (proc.toLowerCase() === 'sp_executesql' || proc.toLowerCase() === 'sys.sp_executesql') {
      const text = String(params[0] ? params[0][1] : '');
      res = statement(c, text, Object.fromEntries(params.slice(2)), true); // [1] is the @params declaration
    } else {
      log({ t: 'exec', proc, params: Object.fromEntries(params.map(([k, v], j) => [k || '#' + j, v])) });
      res = done(c, DONEINPROC, MORE | COUNT, 0, 1);
    }
    return cat(res, RETURNSTATUS0, done(c, DONEPROC, last ? 0 : MORE, 0, 0));
  });
}

// Transaction manager request: begin (5), commit (7), rollback (8), save (9).
function tranMgr(c, r) {
  const type = r.u16(), ops = { 5: 'begin', 7: 'commit', 8: 'rollback', 9: 'save' };
  log({ t: 'tran', op: ops[type] || 'request ' + type });
  let env = Buffer.alloc(0);
  if (type === 5) { c.tran = u64(++c.tranSeq + c.id * 1e6); env = envBin(8, c.tran, Buffer.alloc(0)); }
  else if ((type === 7 || type === 8) && c.tran) {
    env = envBin(type === 7 ? 9 : 10, Buffer.alloc(0), c.tran);
    c.tran = null;
  }
  return cat(env, done(c, DONE, 0, 0, 0));
}

function prelogin() {
  // Options: VERSION 15.0.2000, ENCRYPTION = NOT_SUP (2), INSTOPT 0, THREADID (empty), MARS 0.
  const opts = [[0, Buffer.from([15, 0, 0x07, 0xd0, 0, 0])], [1, u8(2)], [2, u8(0)], [3, Buffer.alloc(0)], [4, u8(0)]];
  let off = opts.length * 5 + 1;
  const head = [], data = [];
  for (const [t, v] of opts) {
    const h = Buffer.alloc(5); h[0] = t; h.writeUInt16BE(off, 1); h.writeUInt16BE(v.length, 3);
    head.push(h); data.push(v); off += v.length;
  }
  return cat(head, u8(0xff), data);
}

const TDS_NAMES = { 0x70000000: '7.0', 0x71000001: '7.1', 0x72090002: '7.2', 0x730a0003: '7.3A', 0x730b0003: '7.3B',
  0x74000004: '7.4' };
function login(c, m) {
  const ver = m.readUInt32LE(4), size = m.readUInt32LE(8) || 4096;
  const str = (at) => { // offset/length (in chars) pairs, offsets from the start of the record
    const o = m.readUInt16LE(at), n = m.readUInt16LE(at + 2);
    return m.toString('utf16le', o, o + 2 * n);
  };
  c.wide = ver >>> 24 >= 0x72;
  c.db = str(68) || 'master';
  log({ t: 'login', db: c.db, user: str(40), app: str(48), tds: TDS_NAMES[ver] || '0x' + ver.toString(16) });
  const ack = tok16(0xad, cat(u8(1), be32(ver), bvar('Microsoft SQL Server'), Buffer.from([15, 0, 0x07, 0xd0])));
  return cat(envStr(1, c.db, 'master'), envBin(7, COLLATION, Buffer.alloc(0)), ack,
    envStr(4, String(size), String(size)), done(c, DONE, 0, 0, 0));
}

function handle(c, type, msg) {
  const r = new Reader(msg);
  const skipHeaders = () => { if (c.wide && msg.length >= 4) r.p = msg.readUInt32LE(0); };
  switch (type) {
    case 0x12: return prelogin();
    case 0x10: return login(c, msg);
    case 0x01: { skipHeaders(); return statement(c, msg.toString('utf16le', r.p), {}, false); }
    case 0x03: skipHeaders(); return cat(rpc(c, r));
    case 0x0e: skipHeaders(); return tranMgr(c, r);
    case 0x06: return done(c, DONE, ATTN, 0, 0); // attention (cancel)
    default: throw new Error('unsupported packet type 0x' + type.toString(16));
  }
}

// --- transport: 8-byte packet headers, a message ends at the packet with status bit EOM ------
function send(c, payload) {
  const max = 4096 - 8; // never above the smallest packet size a client may use
  let o = 0;
  do {
    const chunk = payload.subarray(o, o + max), h = Buffer.alloc(8);
    o += max;
    h[0] = 0x04; h[1] = o >= payload.length ? 1 : 0; // tabular result; EOM on the last packet
    h.writeUInt16BE(chunk.length + 8, 2); h.writeUInt16BE(51 + c.id, 4); h[6] = c.pkt = (c.pkt + 1) & 255;
    c.sock.write(cat(h, chunk));
  } while (o < payload.length);
}

function protoError(c, e, type) {
  log({ t: 'error', type: type == null ? null : '0x' + type.toString(16), msg: e.message });
  if (c.sock.writable) send(c, cat(errorTok(c, 50000, 'sqlstub: ' + e.message), done(c, DONE, ERR, 0, 0)));
}

let nextId = 0;
const server = net.createServer((sock) => {
  const c = { sock, id: ++nextId % 1000, buf: Buffer.alloc(0), parts: [], type: 0, pkt: 0, wide: true,
    tranSeq: 0, tran: null };
  sock.on('error', () => {});
  sock.on('data', (data) => {
    c.buf = c.buf.length ? cat(c.buf, data) : data;
    while (c.buf.length >= 8) {
      const len = c.buf.readUInt16BE(2);
      if (len < 8) { protoError(c, new Error('bad packet length ' + len)); sock.destroy(); return; }
      if (c.buf.length < len) break;
      const pkt = c.buf.subarray(0, len);
      c.buf = c.buf.subarray(len);
      if (!c.parts.length) c.type = pkt[0];
      c.parts.push(pkt.subarray(8));
      if (!(pkt[1] & 1)) continue; // not EOM yet
      const msg = Buffer.concat(c.parts);
      c.parts = [];
      try { send(c, handle(c, c.type, msg)); } catch (e) { protoError(c, e, c.type); }
    }
  });
});
server.on('error', (e) => { log({ t: 'error', where: 'listen', msg: e.message }); process.exit(1); });
process.on('uncaughtException', (e) => log({ t: 'error', where: 'uncaught', msg: e.stack || String(e) }));
tables();
server.listen(port, host, () => log({ t: 'listen', host, port }));
