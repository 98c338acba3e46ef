#!/usr/bin/env python3
"""Stand-in for SQL Server with the ERP database's sales procedures, for GearsSales' tests and example.

It speaks just enough TDS 7.4 for System.Data.SqlClient (no encryption, no real login) and keeps the
documents in an in-memory SQLite database made from stubs/sales.sql. A batch `EXECUTE name 'a',1`
runs the stand-in procedure of that name; any other batch runs as SQLite SQL and its rows come back.
Usage: python3 stubs/sqlserver.py PORT   (0: a free port; the port is printed as the first line)
"""
import os
import re
import socket
import sqlite3
import struct
import sys
import threading

PACKET_SIZE = 4096
COLLATION = b"\x09\x04\xd0\x00\x34"  # Latin1_General_CI_AS
SERVER_NAME = "GearsSalesStandIn"


class ProcedureError(Exception):
    pass


# ---- the procedures ---------------------------------------------------------------------------
# Each takes the database and its arguments as strings and returns its Msg rows: none when it
# succeeds, else a row per problem, each led by the procedure's name.

def answer(proc, problems):
    return [proc + ": " + problem for problem in problems]


def find(db, doc_no, trans_type):
    return db.execute("SELECT Status FROM Documents WHERE DocNumber = ? AND TransType = ?",
                      (doc_no, trans_type)).fetchone()


def set_status(db, doc_no, trans_type, status, user):
    db.execute("UPDATE Documents SET Status = ?, LastEditedBy = ?, LastEditedDate = datetime('now') "
               "WHERE DocNumber = ? AND TransType = ?", (status, user, doc_no, trans_type))


def validate(proc, db, doc_no, trans_type):
    row = find(db, doc_no, trans_type)
    if row is None:
        return answer(proc, ["Document " + doc_no + " of type " + trans_type + " does not exist."])
    return answer(proc, ["Document " + doc_no + " is closed."] if row[0] == "C" else [])


def change_status(proc, db, doc_no, user, factor, trans_type, steps):
    """steps maps a factor to (status it needs, status it sets, name of the needed status)."""
    row = find(db, doc_no, trans_type)
    if row is None:
        return answer(proc, ["Document " + doc_no + " of type " + trans_type + " does not exist."])
    if factor not in steps:
        return answer(proc, ["Factor must be 1 or -1."])
    needed, new, name = steps[factor]
    if row[0] != needed:
        return answer(proc, ["Document " + doc_no + " is not " + name + "."])
    set_status(db, doc_no, trans_type, new, user)
    return []


def submit(proc, db, doc_no, user, factor, trans_type):
    return change_status(proc, db, doc_no, user, factor, trans_type,
                         {"1": ("N", "S", "open"), "-1": ("S", "N", "submitted")})


def post(proc, db, doc_no, user, table, trans_type, factor):
    return change_status(proc, db, doc_no, user, factor, trans_type,
                         {"1": ("S", "P", "submitted"), "-1": ("P", "S", "posted")})


def force_close(proc, db, doc_no, user, trans_type):
    return change_status(proc, db, doc_no, user, "1", trans_type, {"1": ("S", "C", "submitted")})


def dispatch_and_forward(proc, db, doc_no, user, factor, trans_type, date):
    problems = change_status(proc, db, doc_no, user, factor, trans_type,
                             {"1": ("S", "S", "submitted"), "-1": ("S", "S", "submitted")})
    if not problems:
        db.execute("UPDATE Documents SET DispatchDate = ? WHERE DocNumber = ? AND TransType = ?",
                   (date if factor == "1" else None, doc_no, trans_type))
    return problems


def generate_prjo(proc, db, doc_no, user):
    updated = db.execute("UPDATE Documents SET PRJOUpdatedBy = ?, LastEditedBy = ?, "
                         "LastEditedDate = datetime('now') WHERE DocNumber = ? AND Status = 'N'",
                         (user, user, doc_no)).rowcount
    return answer(proc, [] if updated else ["There is no open document " + doc_no + "."])


def auto_si(proc, db, doc_no):
    if find(db, doc_no, "SLSDRC") != ("S",):
        return answer(proc, ["There is no submitted delivery receipt " + doc_no + "."])
    if db.execute("SELECT 1 FROM Documents WHERE TransType = 'SLSINV' AND SourceDocNumber = ?",
                  (doc_no,)).fetchone():
        return answer(proc, ["Delivery receipt " + doc_no + " already has a sales invoice."])
    db.execute("INSERT INTO Documents (DocNumber, TransType, Status, SourceDocNumber, LastEditedDate) "
               "VALUES (?, 'SLSINV', 'N', ?, datetime('now'))", ("SI-" + doc_no, doc_no))
    return []


def approve_forecast(proc, db, year, user, trans_type, category, version):
    updated = db.execute("UPDATE Documents SET Status = 'A', LastEditedBy = ?, LastEditedDate = datetime('now') "
                         "WHERE TransType = ? AND Year = ? AND ItemCategory = ? AND Version = ? AND Status = 'S'",
                         (user, trans_type, year, category, version)).rowcount
    return answer(proc, [] if updated else ["There is no submitted forecast to approve."])


def update_abp_info(proc, db, year, category, version):
    updated = db.execute("UPDATE Documents SET InABP = 1 WHERE Year = ? AND ItemCategory = ? AND Version = ? "
                         "AND Status = 'A'", (year, category, version)).rowcount
    return answer(proc, [] if updated else ["There is no approved forecast to take into the ABP."])


PROCEDURES = {}
for kind in ("SalesQuotation", "SalesOrder", "DeliveryReceipt", "SalesInvoice", "SalesReturn",
             "SORevision", "ChangeSODueDate", "SalesForecast"):
    PROCEDURES["sp_validate_" + kind] = validate
    PROCEDURES["sp_submit_" + kind] = submit
PROCEDURES.update({
    "sp_GLEntryDeliveryReceipt": post, "sp_GLEntrySalesReturn": post, "sp_ForceClose": force_close,
    "sp_DispatchAndForward": dispatch_and_forward, "sp_generate_PRJO": generate_prjo, "sp_AutoSI": auto_si,
    "sp_Approved_SalesForecast": approve_forecast, "sp_UpdateABPinfo": update_abp_info,
})
PROCEDURES = {name.lower(): (name, body) for name, body in PROCEDURES.items()}

EXECUTE = re.compile(r"\s*exec(?:ute)?\s+\[?(\w+)\]?\s*(.*?)\s*;?\s*$", re.I | re.S)
ARGUMENT = re.compile(r"\s*(?:'((?:[^']|'')*)'|(-?\d+(?:\.\d+)?))\s*(,|$)", re.S)


def run_procedure(db, name, text):
    if name.lower() not in PROCEDURES:
        raise ProcedureError("Could not find stored procedure '" + name + "'.")
    name, body = PROCEDURES[name.lower()]
    args, pos = [], 0
    while pos < len(text):
        match = ARGUMENT.match(text, pos)
        if not match:
            raise ProcedureError("Incorrect syntax near '" + text[pos:pos + 20] + "'.")
        args.append(match.group(1).replace("''", "'") if match.group(1) is not None else match.group(2))
        pos = match.end()
    if body.__code__.co_argcount - 2 != len(args):
        raise ProcedureError("Procedure " + name + " expects " + str(body.__code__.co_argcount - 2) +
                             " arguments, " + str(len(args)) + " were given.")
    return body(name, db, *args)


class Database:
    def __init__(self, script):
        self.db = sqlite3.connect(":memory:", check_same_thread=False, isolation_level=None)
        self.db.executescript(script)
        self.lock = threading.Lock()

    def run(self, sql):
        """Returns (column names or None, rows) of one batch."""
        with self.lock:
            match = EXECUTE.match(sql)
            if match:
                return ["Msg"], [(msg,) for msg in run_procedure(self.db, match.group(1), match.group(2))]
            try:
                cursor = self.db.execute(sql)
                if cursor.description is None:
                    return None, [None] * max(cursor.rowcount, 0)
                return [d[0] for d in cursor.description], cursor.fetchall()
            except sqlite3.Error as e:
                raise ProcedureError(str(e))


# ---- TDS --------------------------------------------------------------------------------------

def b_varchar(text):
    data = text.encode("utf-16-le")
    return struct.pack("<B", len(data) // 2) + data


def us_varchar(text):
    data = text.encode("utf-16-le")
    return struct.pack("<H", len(data) // 2) + data


def done(status, count):
    return struct.pack("<BHHQ", 0xFD, status, 0, count)


def error_token(message):
    body = (struct.pack("<iBB", 50000, 1, 16) + us_varchar(message) + b_varchar(SERVER_NAME) +
            b_varchar("") + struct.pack("<i", 1))
    return struct.pack("<BH", 0xAA, len(body)) + body


def result(columns, rows):
    if columns is None:
        return done(0x10, len(rows))
    out = bytearray(struct.pack("<BH", 0x81, len(columns)))
    for name in columns:
        out += struct.pack("<IHBH", 0, 0x0001 | 0x0008, 0xE7, 8000) + COLLATION + b_varchar(name)
    for row in rows:
        out.append(0xD1)
        for value in row:
            if value is None:
                out += b"\xff\xff"
            else:
                data = str(value).encode("utf-16-le")[:8000]
                out += struct.pack("<H", len(data)) + data
    return bytes(out + done(0x10, len(rows)))


def prelogin_answer():
    options = [(0x00, b"\x0f\x00\x07\xd0\x00\x00"), (0x01, b"\x02"), (0x02, b"\x00"), (0x04, b"\x00")]
    offset = 5 * len(options) + 1
    head, data = bytearray(), bytearray()
    for token, value in options:
        head += struct.pack(">BHH", token, offset + len(data), len(value))
        data += value
    return bytes(head + b"\xff" + data)


def login_answer():
    body = (b"\x01" + struct.pack(">I", 0x74000004) + b_varchar("Microsoft SQL Server") + b"\x0f\x00\x07\xd0")
    return struct.pack("<BH", 0xAD, len(body)) + body + done(0, 0)


def read_exact(conn, n):
    data = bytearray()
    while len(data) < n:
        chunk = conn.recv(n - len(data))
        if not chunk:
            raise EOFError
        data += chunk
    return bytes(data)


def read_message(conn):
    payload = bytearray()
    while True:
        kind, status, length = struct.unpack(">BBH", read_exact(conn, 8)[:4])
        payload += read_exact(conn, length - 8)
        if status & 0x01:
            return kind, bytes(payload)


def send_message(conn, payload):
    step = PACKET_SIZE - 8
    chunks = [payload[i:i + step] for i in range(0, len(payload), step)] or [b""]
    for number, chunk in enumerate(chunks, 1):
        last = number == len(chunks)
        conn.sendall(struct.pack(">BBHHBB", 0x04, 1 if last else 0, len(chunk) + 8, 0, number % 256, 0) + chunk)


def serve(conn, database):
    with conn:
        try:
            while True:
                kind, payload = read_message(conn)
                if kind == 0x12:
                    send_message(conn, prelogin_answer())
                elif kind == 0x10:
                    send_message(conn, login_answer())
                elif kind == 0x01:
                    headers = struct.unpack("<I", payload[:4])[0]
                    sql = payload[headers:].decode("utf-16-le")
                    try:
                        send_message(conn, result(*database.run(sql)))
                    except ProcedureError as e:
                        send_message(conn, error_token(str(e)) + done(0x02, 0))
                elif kind == 0x06:
                    send_message(conn, done(0x20, 0))
                else:
                    send_message(conn, error_token("Unsupported request.") + done(0x02, 0))
        except (EOFError, ConnectionError):
            pass


def main():
    here = os.path.dirname(os.path.abspath(__file__))
    with open(os.path.join(here, "sales.sql"), encoding="utf-8") as f:
        database = Database(f.read())
    server = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
    server.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    server.bind(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 0))
    server.listen()
    print(server.getsockname()[1], flush=True)
    while True:
        conn, _ = server.accept()
        threading.Thread(target=serve, args=(conn, database), daemon=True).start()


if __name__ == "__main__":
    main()
