# Stands in for a DX cluster node (DXSpider-like telnet service) for the DX spots window, on 127.0.0.1:7300.
"""Logs a callsign in, takes "DX freq call notes" spots, sends each to every connected user as
a "DX de" line and answers SH/DX with the spots it holds. Run: python3 stubs/DxCluster/dxcluster.py"""
import socketserver
import sys
import threading
import time

NODE = "LOCAL-1"
users = []
spots = []  # (time, spotter, freq, call, notes), oldest first
lock = threading.Lock()


def is_freq(text):
    try:
        float(text)
        return True
    except ValueError:
        return False


def dx_de(t, spotter, freq, call, notes):
    # Columns: spotter 5 to ':', freq 16-25, call 26-38, notes 39-69, time 70-74.
    return "DX de %-10s%9s %-12.12s %-30.30s %sZ\r\n" % (spotter[:9] + ":", freq, call, notes, time.strftime("%H%M", t))


def sh_dx(t, spotter, freq, call, notes):
    return "%10s  %-11s %sZ %-30s <%s>\r\n" % (freq, call, time.strftime("%d-%b-%Y %H%M", t), notes, spotter)


class User(socketserver.StreamRequestHandler):
    def send(self, text):
        try:
            self.wfile.write(text.encode("ascii", "replace"))
        except OSError:
            pass

    def prompt(self):
        self.send(time.strftime(self.call + " de " + NODE + " %d-%b-%Y %H%MZ dxspider >\r\n", time.gmtime()))

    def handle(self):
        self.send("login: ")
        self.call = self.rfile.readline().decode("ascii", "replace").strip().upper()
        if not self.call:
            return
        self.send("Hello %s, this is %s running DXSpider 1.57 (stand-in)\r\n" % (self.call, NODE))
        with lock:
            users.append(self)
        try:
            self.prompt()
            for line in self.rfile:
                words = line.decode("ascii", "replace").split(None, 3)
                if len(words) >= 3 and words[0].upper() == "DX":
                    freq, call = words[1], words[2]
                    if not is_freq(freq):  # "DX call freq" is taken too
                        freq, call = call, freq
                    if is_freq(freq):
                        spot = (time.gmtime(), self.call, "%.1f" % float(freq), call.upper(),
                                words[3].strip() if len(words) > 3 else "")
                        with lock:
                            spots.append(spot)
                            for user in users:
                                user.send(dx_de(*spot))
                elif words and words[0].upper() in ("SH/DX", "SHOW/DX"):
                    with lock:
                        for spot in reversed(spots):
                            self.send(sh_dx(*spot))
                self.prompt()
        except OSError:  # the user dropped the connection
            pass
        finally:
            with lock:
                users.remove(self)


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == "__main__":
    with Server(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 7300), User) as server:
        server.serve_forever()
