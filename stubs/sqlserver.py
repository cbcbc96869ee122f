#!/usr/bin/env python3
"""Stand-in for SQL Server on 127.0.0.1:1433: speaks the part of TDS that Mono's SqlClient uses and keeps
its data in SQLite, running a stored procedure's body there for `EXEC name @a, @b, ...`.
Usage: sqlserver.py SCHEMA.sql SAMPLE.sql DATABASE.db"""
import os, re, socketserver, sqlite3, struct, sys

COLLATION = b'\x09\x04\xd0\x00\x34'
schema, sample, database = sys.argv[1:4]
procedures = {}  # name: (parameter names, body)


def done(count=0, status=0):
    return b'\xfd' + struct.pack('<HHQ', status, 0, count)


def text(value, size=2):
    """NVARCHAR: a 2-byte length in bytes; B_VARCHAR (size 1): a 1-byte length in characters."""
    return (len(value) * size).to_bytes(size, 'little') + value.encode('utf-16-le')


class Handler(socketserver.StreamRequestHandler):
    def handle(self):
        self.db = sqlite3.connect(database, isolation_level=None)
        while True:
            kind, data = self.receive()
            if kind == 0x12:  # PRELOGIN: encryption not supported
                self.send(struct.pack('>BHHBHHB', 0, 11, 6, 1, 17, 1, 255) + bytes(6) + b'\x02')
            elif kind == 0x10:  # LOGIN7: collation, LOGINACK
                ack = b'\x01\x74\x00\x00\x04' + text('stand-in', 1) + bytes(4)
                self.send(b'\xe3\x08\x00\x07\x05' + COLLATION + b'\x00\xad' + struct.pack('<H', len(ack)) + ack + done())
            elif kind == 0x03:
                self.send(self.rpc(data))
            elif kind is None:
                return
            else:
                self.send(done())

    def receive(self):
        data = b''
        while True:
            header = self.rfile.read(8)
            if len(header) < 8:
                return None, data
            kind, status, length = struct.unpack_from('>BBH', header)
            data += self.rfile.read(length - 8)
            if status & 1:
                return kind, data

    def send(self, data):
        for start in range(0, len(data), 4088):
            chunk = data[start:start + 4088]
            last = start + 4088 >= len(data)
            self.wfile.write(struct.pack('>BBHI', 4, last, len(chunk) + 8, 0) + chunk)

    def rpc(self, data):
        """sp_executesql: @stmt, @params, then the values, each an NVARCHAR."""
        position, values = struct.unpack_from('<I', data)[0] + 6, []
        while position < len(data):
            end = position + 1 + 2 * data[position]
            name = data[position + 1:end].decode('utf-16-le')
            size, = struct.unpack_from('<H', data, end + 9)  # after status, type, max length, collation
            position = end + 11 + size % 65535
            values.append((name, None if size == 65535 else data[end + 11:position].decode('utf-16-le')))
        statement = re.match(r'\s*exec\s+(\w+)(.*)', values[0][1], re.I | re.S)
        names, body = procedures[statement[1].lower()]
        given = dict(values)
        arguments = [given[argument.strip()] for argument in statement[2].split(',') if argument.strip()]
        cursor = self.db.execute(body, dict(zip(names, arguments)))
        if cursor.description is None:
            return done(max(cursor.rowcount, 0), 0x10)
        rows = cursor.fetchall()
        answer = b'\x81' + struct.pack('<H', len(cursor.description))
        for column in cursor.description:
            answer += struct.pack('<IHBH', 0, 1, 0xE7, 8000) + COLLATION + text(column[0], 1)
        for row in rows:
            answer += b'\xd1' + b''.join(b'\xff\xff' if v is None else text(str(v)) for v in row)
        return answer + done(len(rows), 0x10)


if os.path.exists(database):
    os.remove(database)
db = sqlite3.connect(database)
for path in (schema, sample):
    for batch in re.split(r'(?im)^\s*GO\s*$', open(path).read()):
        procedure = re.search(r'CREATE\s+PROCEDURE\s+(\w+)(.*?)\bAS\b(.*)', batch, re.I | re.S)
        if procedure:
            procedures[procedure[1].lower()] = (re.findall(r'@(\w+)', procedure[2]), procedure[3])
        else:
            db.executescript(batch)
db.commit()
socketserver.ThreadingTCPServer.allow_reuse_address = True
socketserver.ThreadingTCPServer.daemon_threads = True
socketserver.ThreadingTCPServer(('127.0.0.1', 1433), Handler).serve_forever()
