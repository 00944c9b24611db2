#!/usr/bin/env bash
# Starts the stand-ins and servers the program talks to here, runs the given command, then stops them:
# the Modbus devices (stubs/modbus_devices.py) over Modbus TCP (127.0.0.1:5020), RTU over TCP (127.0.0.1:5021)
# and RTU on a pseudo-terminal pair (/tmp/ttyZMON0 for the program, /tmp/ttyZMON1 for the devices), the serial
# adapter's modem lines (stubs/serial_modem_lines.c, preloaded into mono), an SMTP server on 127.0.0.1:8025
# printing each message to /tmp/zmonitor-smtp.log and an FTP server on 127.0.0.1:2121 (user zmonitor,
# password zmonitor) storing into /tmp/zmonitor-ftp.
set -u
cd "$(dirname "$0")/.."
py=/usr/bin/python3
pids=()
stop() { kill "${pids[@]}" 2>/dev/null; wait 2>/dev/null; }
trap stop EXIT
wait_for() { for _ in $(seq 300); do eval "$1" && return 0; sleep 0.1; done; echo "stand-in not ready: $1" >&2; tail -n 20 /tmp/zmonitor-*.log >&2; return 1; }

gcc -shared -fPIC -o /tmp/libzmodem.so stubs/serial_modem_lines.c -ldl || exit 1
socat pty,raw,echo=0,link=/tmp/ttyZMON0 pty,raw,echo=0,link=/tmp/ttyZMON1 & pids+=($!)
wait_for "[ -e /tmp/ttyZMON1 ]" || exit 1
$py stubs/modbus_devices.py tcp 5020 > /tmp/zmonitor-devices-tcp.log 2>&1 & pids+=($!)
$py stubs/modbus_devices.py rtutcp 5021 > /tmp/zmonitor-devices-rtutcp.log 2>&1 & pids+=($!)
$py stubs/modbus_devices.py serial /tmp/ttyZMON1 19200 > /tmp/zmonitor-devices-serial.log 2>&1 & pids+=($!)
$py -u -m aiosmtpd -n -l 127.0.0.1:8025 > /tmp/zmonitor-smtp.log 2>&1 & pids+=($!)
mkdir -p /tmp/zmonitor-ftp
$py -m pyftpdlib -i 127.0.0.1 -p 2121 -w -d /tmp/zmonitor-ftp -u zmonitor -P zmonitor > /tmp/zmonitor-ftp.log 2>&1 & pids+=($!)
for port in 5020 5021 8025 2121; do wait_for "(exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null" || exit 1; done
sleep 1

LD_PRELOAD=/tmp/libzmodem.so MONO_IOMAP=all "$@"
