#!/usr/bin/python3
"""Stand-in for the radio network gateway and its radio devices (Modbus slaves).

A plain register store per unit id: reads give what is stored, writes are stored.
Units: gateway 1, bridge 16, router 17, end device 18, a third-party Modbus device 50;
any other unit id gets no reply. Register addresses follow App.config.

  modbus_devices.py tcp 5020                    Modbus TCP on 127.0.0.1
  modbus_devices.py rtutcp 5021                 Modbus RTU over TCP on 127.0.0.1
  modbus_devices.py serial /tmp/ttyZMON1 19200  Modbus RTU on a serial line (8N1)
"""
import sys

from pymodbus.datastore import ModbusSequentialDataBlock, ModbusServerContext, ModbusSlaveContext
from pymodbus.server import StartSerialServer, StartTcpServer
from pymodbus.transaction import ModbusRtuFramer

SIZE = 256


def block(values):
    data = [0] * SIZE
    for addr, val in values.items():
        data[addr] = val
    return ModbusSequentialDataBlock(0, data)


def radio_unit(device_type, rx_level, extra_di=None):
    """A gateway, bridge, router or end device: input register 0 holds its device type."""
    di = {0: 1, 2: 1, 3: 0}
    di.update(extra_di or {})
    ir = {0: device_type, 1: 0x0102, 2: 15, 3: 0x1A2B, 4: 0x7788, 5: 0x5566, 6: 0x3344, 7: 0x1122,
          8: rx_level, 9: 87, 10: 410, 11: 820, 12: 1230, 13: 1640, 14: 215, 15: 1234,
          16: 0x86A0, 17: 0x0001}
    hr = {10: 60, 11: 500}
    return ModbusSlaveContext(di=block(di), co=block({1: 1}), hr=block(hr), ir=block(ir), zero_mode=True)


def third_party_unit():
    return ModbusSlaveContext(di=block({i: i % 2 for i in range(16)}), co=block({0: 1, 2: 1}),
                              hr=block({i: 100 + i for i in range(16)}),
                              ir=block({i: 1000 + i for i in range(16)}), zero_mode=True)


def context():
    # the gateway marks devices 16, 17, 18 present (discrete input id) and communicating (id + 112)
    present = {}
    for dev in (16, 17, 18):
        present[dev] = 1
        present[dev + 112] = 1
    slaves = {1: radio_unit(100, 230, present), 16: radio_unit(110, 180),
              17: radio_unit(111, 120), 18: radio_unit(112, 70), 50: third_party_unit()}
    return ModbusServerContext(slaves=slaves, single=False)


def main(argv):
    if len(argv) == 3 and argv[1] == "tcp":
        StartTcpServer(context=context(), address=("127.0.0.1", int(argv[2])), allow_reuse_address=True)
    elif len(argv) == 3 and argv[1] == "rtutcp":
        StartTcpServer(context=context(), framer=ModbusRtuFramer, address=("127.0.0.1", int(argv[2])),
                       allow_reuse_address=True)
    elif len(argv) == 4 and argv[1] == "serial":
        StartSerialServer(context=context(), framer=ModbusRtuFramer, port=argv[2], baudrate=int(argv[3]),
                          bytesize=8, parity="N", stopbits=1)
    else:
        sys.exit(__doc__)


if __name__ == "__main__":
    main(sys.argv)
