#!/usr/bin/env python3
# Stand-in for SQL Server, for LFIDBConnection.ExecuteSELSQLServer and ExecuteCommandSQLServer (System.Data.SqlClient).
# It speaks just enough TDS 7.4 on a loopback port to answer SqlClient: PRELOGIN (no encryption), LOGIN7,
# SQL batches run on a SQLite database file (result sets of integer, float, text and null columns, row counts,
# errors), and the transaction manager's begin, commit and rollback. It is not SQL Server: the SQL is SQLite's.
# Usage: python3 tds_server.py PORT DATABASE_FILE
import socketserver
import sqlite3
import struct
import sys

PRELOGIN, LOGIN7, SQL_BATCH, TRANSACTION_MANAGER, ATTENTION, TABULAR_RESULT = 0x12, 0x10, 0x01, 0x0E, 0x06, 0x04
DONE_ERROR, DONE_COUNT, DONE_ATTN = 0x02, 0x10, 0x20
TM_BEGIN_XACT, TM_COMMIT_XACT, TM_ROLLBACK_XACT = 5, 7, 8
COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])  # SQL_Latin1_General_CP1_CI_AS


def b_varchar(text):
    return bytes([len(text)]) + text.encode("utf-16-le")


def done(status=0, rowcount=0, command=0):
    return struct.pack("<BHHQ", 0xFD, status, command, rowcount)


def error(message):
    body = struct.pack("<iBB", 50000, 1, 16) + struct.pack("<H", len(message)) + message.encode("utf-16-le")
    body += b_varchar("tds_server") + b_varchar("") + struct.pack("<i", 1)
    return struct.pack("<BH", 0xAA, len(body)) + body + done(DONE_ERROR)


def envchange(kind, new, old):
    body = bytes([kind, len(new)]) + new + bytes([len(old)]) + old
    return struct.pack("<BH", 0xE3, len(body)) + body


def column_type(values):
    kinds = {type(value) for value in values if value is not None}
    if kinds and kinds <= {int}:
        return 0x26
    if kinds and kinds <= {int, float}:
        return 0x6D
    return 0xE7


def result_set(cursor):
    rows = cursor.fetchall()
    names = [column[0] for column in cursor.description]
    types = [column_type([row[i] for row in rows]) for i in range(len(names))]
    out = struct.pack("<BH", 0x81, len(names))
    for name, kind in zip(names, types):
        out += struct.pack("<IH", 0, 0x0001) + bytes([kind])
        out += struct.pack("<H", 0xFFFF) + COLLATION if kind == 0xE7 else bytes([8])
        out += b_varchar(name)
    for row in rows:
        out += bytes([0xD1])
        for value, kind in zip(row, types):
            if kind == 0xE7:
                if value is None:
                    out += struct.pack("<Q", 0xFFFFFFFFFFFFFFFF)
                else:
                    data = str(value).encode("utf-16-le")
                    out += struct.pack("<Q", len(data)) + (struct.pack("<I", len(data)) + data if data else b"") + struct.pack("<I", 0)
            elif value is None:
                out += bytes([0])
            else:
                out += bytes([8]) + (struct.pack("<q", value) if kind == 0x26 else struct.pack("<d", value))
    return out + done(DONE_COUNT, len(rows), 0xC1)


def prelogin_response():
    options = [(0x00, bytes([11, 0, 0, 0, 0, 0])), (0x01, bytes([0x02])), (0x02, bytes([0])), (0x04, bytes([0]))]
    offset = len(options) * 5 + 1
    header, data = b"", b""
    for token, value in options:
        header += struct.pack(">BHH", token, offset + len(data), len(value))
        data += value
    return header + bytes([0xFF]) + data


def login_ack():
    body = bytes([1]) + bytes([0x74, 0x00, 0x00, 0x04]) + b_varchar("tds_server") + bytes([11, 0, 0, 0])
    return struct.pack("<BH", 0xAD, len(body)) + body + done()


class TDSHandler(socketserver.BaseRequestHandler):
    def read_message(self):
        kind, payload = None, b""
        while True:
            header = self.read_exactly(8)
            if header is None:
                return None, None
            kind, status, length = struct.unpack(">BBH", header[:4])
            payload += self.read_exactly(length - 8)
            if status & 0x01:  # end of message; the pool's reset flag (0x08) is ignored
                return kind, payload

    def read_exactly(self, count):
        data = b""
        while len(data) < count:
            chunk = self.request.recv(count - len(data))
            if not chunk:
                return None
            data += chunk
        return data

    def send_message(self, data):
        size = 4096 - 8
        for start in range(0, max(len(data), 1), size):
            chunk = data[start:start + size]
            last = start + size >= len(data)
            self.request.sendall(struct.pack(">BBHHBB", TABULAR_RESULT, 1 if last else 0, len(chunk) + 8, 0, 1, 0) + chunk)

    def handle(self):
        database = sqlite3.connect(self.server.database_file, isolation_level=None, timeout=10)
        transaction = 0
        while True:
            kind, payload = self.read_message()
            if kind is None:
                break
            if kind == PRELOGIN:
                self.send_message(prelogin_response())
            elif kind == LOGIN7:
                self.send_message(login_ack())
            elif kind == SQL_BATCH:
                headers_length = struct.unpack("<I", payload[:4])[0]
                sql = payload[headers_length:].decode("utf-16-le")
                try:
                    cursor = database.execute(sql)
                    if cursor.description is not None:
                        self.send_message(result_set(cursor))
                    else:
                        self.send_message(done(DONE_COUNT, max(cursor.rowcount, 0)))
                except sqlite3.Error as e:
                    self.send_message(error(str(e)))
            elif kind == TRANSACTION_MANAGER:
                headers_length = struct.unpack("<I", payload[:4])[0]
                request = struct.unpack("<H", payload[headers_length:headers_length + 2])[0]
                descriptor = struct.pack("<Q", transaction)
                if request == TM_BEGIN_XACT:
                    if not database.in_transaction:
                        database.execute("begin")
                    transaction += 1
                    self.send_message(envchange(8, struct.pack("<Q", transaction), b"") + done())
                elif request in (TM_COMMIT_XACT, TM_ROLLBACK_XACT):
                    if database.in_transaction:
                        database.execute("commit" if request == TM_COMMIT_XACT else "rollback")
                    self.send_message(envchange(9 if request == TM_COMMIT_XACT else 10, b"", descriptor) + done())
                else:
                    self.send_message(error("Transaction manager request %d is not supported" % request))
            elif kind == ATTENTION:
                self.send_message(done(DONE_ATTN))
        database.close()


class TDSServer(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == "__main__":
    server = TDSServer(("127.0.0.1", int(sys.argv[1])), TDSHandler)
    server.database_file = sys.argv[2]
    server.serve_forever()
