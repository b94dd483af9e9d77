/*
 * Acts as a minimal Modbus TCP server on a free loopback port. One thread accepts clients, and
 * each client gets a background thread that reads a request frame, applies it to in-memory coils
 * and registers, and writes the reply. All clients share the same two 1000-entry tables, guarded
 * by a single lock. Dispose stops the listener, waits for the accept thread and closes every
 * client, which makes the blocking reads fail and ends the serving threads.
 */
using System.Net;
using System.Net.Sockets;

namespace Tests
{
    /// <summary>
    /// A Modbus TCP device for the tests on 127.0.0.1: coils and holding registers, function codes
    /// 1, 3, 5, 6 and 16; any other answers exception 1.
    /// </summary>
    class ModbusResponder : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Thread _thread;
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private readonly bool[] _coils = new bool[1000];
        private readonly ushort[] _registers = new ushort[1000];

        public int Port { get; }

        public ModbusResponder()
        {
            _listener.Start();
            // Port 0 lets the system pick a free port. It is read back here so that tests can
            // connect to it.
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _thread = new Thread(_accept);
            _thread.Start();
        }

        private void _accept()
        {
            try
            {
                // Loops until Stop in Dispose makes AcceptTcpClient throw. The empty catch turns
                // that exception into the thread's exit.
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    lock (_clients)
                    {
                        _clients.Add(client);
                    }
                    // Clients are kept so Dispose can close them. Their threads are background
                    // threads and do not keep the process alive.
                    new Thread(() => _serve(client.GetStream())) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        private static int _word(byte[] B, int Offset)
        {
            // Reads a big-endian 16-bit value as Modbus sends it. For example, the bytes 0x01 and
            // 0xF4 give 500.
            return (B[Offset] << 8) | B[Offset + 1];
        }

        private void _serve(NetworkStream Stream)
        {
            try
            {
                // The header holds the transaction and protocol ids in bytes 0 to 3, a length in
                // bytes 4 and 5 that counts the unit id plus the PDU, and the unit id in byte 6.
                byte[] header = new byte[7];
                while (true)
                {
                    Stream.ReadExactly(header);
                    // The PDU size is the length minus the unit id byte. For example, a register
                    // read declares 6, so 5 PDU bytes follow: the function code, the address and
                    // the count.
                    byte[] pdu = new byte[_word(header, 4) - 1];
                    Stream.ReadExactly(pdu);
                    List<byte> answer = new List<byte> { pdu[0] };
                    // For the write functions 5 and 6, the second word is the value rather than a
                    // count.
                    int address = _word(pdu, 1), count = _word(pdu, 3);
                    lock (_registers)
                    {
                        switch (pdu[0])
                        {
                            case 1:
                                // Coils are packed eight per byte with the lowest address in bit
                                // 0. Reading 10 coils gives 2 bytes, and coil address+9 sits in
                                // bit 1 of the second byte.
                                byte[] bits = new byte[(count + 7) / 8];
                                for (int i = 0; i < count; i++)
                                {
                                    bits[i / 8] |= (byte)(_coils[address + i] ? 1 << (i % 8) : 0);
                                }
                                answer.Add((byte)bits.Length);
                                answer.AddRange(bits);
                                break;
                            case 3:
                                answer.Add((byte)(count * 2));
                                for (int i = 0; i < count; i++)
                                {
                                    answer.Add((byte)(_registers[address + i] >> 8));
                                    answer.Add((byte)_registers[address + i]);
                                }
                                break;
                            case 5:
                                // 0xFF00 switches the coil on; any other value switches it off.
                                _coils[address] = count == 0xFF00;
                                answer.AddRange(pdu.Skip(1).Take(4));
                                break;
                            case 6:
                                _registers[address] = (ushort)count;
                                answer.AddRange(pdu.Skip(1).Take(4));
                                break;
                            case 16:
                                for (int i = 0; i < count; i++)
                                {
                                    // Register values start at PDU offset 6, after the function
                                    // code, address, count and byte count.
                                    _registers[address + i] = (ushort)_word(pdu, 6 + 2 * i);
                                }
                                // Write replies echo bytes 1 to 4 of the request, which are the
                                // address and the count or value.
                                answer.AddRange(pdu.Skip(1).Take(4));
                                break;
                            default:
                                // Any other function code is answered as an exception: the code
                                // with its top bit set, followed by exception code 1.
                                answer[0] |= 0x80;
                                answer.Add(1);
                                break;
                        }
                    }
                    byte[] reply = new byte[7 + answer.Count];
                    Array.Copy(header, reply, 4);
                    // The reply keeps the request's ids and unit id. Its length field counts the
                    // answer plus the unit id: a 3-register read answers 1 + 1 + 6 = 8 bytes, so
                    // the field holds 9.
                    reply[4] = (byte)((answer.Count + 1) >> 8);
                    reply[5] = (byte)(answer.Count + 1);
                    reply[6] = header[6];
                    answer.CopyTo(reply, 7);
                    Stream.Write(reply);
                }
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            _listener.Stop();
            // The join returns because stopping the listener ends the accept loop. The clients are
            // closed after the join, so none can be added while they are being closed.
            _thread.Join();
            lock (_clients)
            {
                _clients.ForEach(c => c.Close());
            }
        }
    }
}
