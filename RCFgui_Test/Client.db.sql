CREATE TABLE IF NOT EXISTS settings (id INTEGER PRIMARY KEY, name TEXT, value TEXT);
CREATE TABLE IF NOT EXISTS memories (id INTEGER PRIMARY KEY, name TEXT, description TEXT, frequency INTEGER, mode TEXT, filter TEXT, ctcss TEXT, dcs TEXT, rptShift TEXT, rptOff TEXT);
