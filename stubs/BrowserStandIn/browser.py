#!/usr/bin/env python3
"""Stand-in for the browser (a browser can't run here), and for the robot that calls the host's pipe.

  python3 browser.py HOST_EXECUTABLE [--call JSON ...]

Starts the native messaging host as its child, as a browser does, with the extension's origin as the
argument. Each message the host writes to stdout (4-byte length in machine byte order, then UTF-8 JSON)
is answered on the host's stdin with a framed reply computed from it:
  {"status": "ok", "function": <its function>, "data": <its data>, "receivedBytes": <its length>}
With --call, it then plays the robot: connects to the host's pipe (a Unix socket on Linux), calls
ExecuteFunctionAsync(JSON) over JSON-RPC (Content-Length headers) once per --call, prints each result
and ends the host. Without --call it relays until the host ends.
"""
import getpass, json, os, struct, subprocess, sys, tempfile, threading, time


def read_exact(stream, n):
    data = b""
    while len(data) < n:
        chunk = stream.read(n - len(data))
        if not chunk:
            return None
        data += chunk
    return data


def relay(host):
    while True:
        header = read_exact(host.stdout, 4)
        if header is None:
            return
        raw = read_exact(host.stdout, struct.unpack("=I", header)[0])
        message = json.loads(raw)
        reply = {"status": "ok", "function": message.get("function"), "data": message.get("data"),
                 "receivedBytes": len(raw)}
        body = json.dumps(reply).encode("utf-8")
        host.stdin.write(struct.pack("=I", len(body)) + body)
        host.stdin.flush()


def pipe_path(browser):
    user = getpass.getuser().replace("\\", "_").replace("-", "_").replace(".", "_")
    return os.path.join(tempfile.gettempdir(), f"CoreFxPipe_{browser}MessagingPipe_{user}")


def call(sock_file, request_id, function_json):
    request = json.dumps({"jsonrpc": "2.0", "id": request_id, "method": "ExecuteFunctionAsync",
                          "params": [function_json]}).encode("utf-8")
    sock_file.write(b"Content-Length: %d\r\n\r\n" % len(request) + request)
    sock_file.flush()
    length = 0
    while (line := sock_file.readline().strip()):
        name, _, value = line.decode().partition(":")
        if name.lower() == "content-length":
            length = int(value)
    response = json.loads(read_exact(sock_file, length))
    return response.get("result", response.get("error"))


def main():
    args = sys.argv[1:]
    if not args:
        sys.exit(__doc__)
    host_path, calls = args[0], [args[i + 1] for i, a in enumerate(args) if a == "--call"]
    browser = os.path.basename(os.path.dirname(os.path.abspath(host_path))).lower()
    if browser == "yandex":
        # The Yandex host on Linux ends unless its parent has the browser's process name.
        import ctypes
        ctypes.CDLL(None).prctl(15, b"yandex_browser", 0, 0, 0)  # PR_SET_NAME
    host = subprocess.Popen([host_path, "chrome-extension://browserstandin/"],
                            stdin=subprocess.PIPE, stdout=subprocess.PIPE)
    print(f"host pid {host.pid}", file=sys.stderr, flush=True)
    threading.Thread(target=relay, args=(host,), daemon=True).start()
    if not calls:
        sys.exit(host.wait())

    import socket
    path = pipe_path(browser)
    for _ in range(300):
        try:
            sock = socket.socket(socket.AF_UNIX, socket.SOCK_STREAM)
            sock.connect(path)
            break
        except OSError:
            sock.close()
            time.sleep(0.1)
    else:
        host.kill()
        sys.exit(f"no pipe at {path}")
    with sock, sock.makefile("rwb") as sock_file:
        for request_id, function_json in enumerate(calls, 1):
            print(json.dumps(call(sock_file, request_id, function_json), ensure_ascii=False), flush=True)
    host.terminate()
    host.wait()


if __name__ == "__main__":
    main()
