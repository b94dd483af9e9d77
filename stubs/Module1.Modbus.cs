// Stand-in for Module1, the native C++ half of the Dalberen C++/CLI assembly (see Module1.cs).
// This file: the Modbus TCP object behind VCModbusCLI, doing real Modbus TCP through Debian's
// libmodbus (libmodbus.so.5). Floats take two holding registers, high word first (ABCD).
using System;
using System.Runtime.InteropServices;

internal static unsafe partial class Module1
{
    private const string _libModbus = "libmodbus.so.5";

    [DllImport(_libModbus)] private static extern IntPtr modbus_new_tcp(string IPAddress, int Port);
    [DllImport(_libModbus)] private static extern int modbus_connect(IntPtr Ctx);
    [DllImport(_libModbus)] private static extern void modbus_close(IntPtr Ctx);
    [DllImport(_libModbus)] private static extern void modbus_free(IntPtr Ctx);
    [DllImport(_libModbus)] private static extern int modbus_read_bits(IntPtr Ctx, int Address, int Count, byte* Dest);
    [DllImport(_libModbus)] private static extern int modbus_read_registers(IntPtr Ctx, int Address, int Count, ushort* Dest);
    [DllImport(_libModbus)] private static extern int modbus_write_bit(IntPtr Ctx, int Address, int Status);
    [DllImport(_libModbus)] private static extern int modbus_write_register(IntPtr Ctx, int Address, ushort Value);
    [DllImport(_libModbus)] private static extern int modbus_write_registers(IntPtr Ctx, int Address, int Count, ushort* Src);

    /// <summary>
    /// One libmodbus context; the lock keeps calls from several threads apart.
    /// </summary>
    private class ModbusState
    {
        public IntPtr Ctx;
    }

    private static ModbusState _modbus(WVCModbus* Ptr)
    {
        ModbusState state = _state<ModbusState>(Ptr);
        return state != null && state.Ctx != IntPtr.Zero ? state : null;
    }

    public static WVCModbus* bbo(WVCModbus* Ptr, string IPAddress, int Port)
    {
        return _construct(Ptr, new ModbusState { Ctx = IPAddress == null ? IntPtr.Zero : modbus_new_tcp(IPAddress, Port) });
    }

    public static void bbp(WVCModbus* Ptr)
    {
        ModbusState state = _modbus(Ptr);
        if (state != null)
        {
            lock (state)
            {
                modbus_close(state.Ctx);
                modbus_free(state.Ctx);
                state.Ctx = IntPtr.Zero;
            }
        }
        _release(Ptr);
    }

    public static bool bbq(WVCModbus* Ptr)
    {
        ModbusState state = _modbus(Ptr);
        if (state == null)
        {
            return false;
        }
        lock (state)
        {
            return modbus_connect(state.Ctx) == 0;
        }
    }

    public static bool bbr(WVCModbus* Ptr)
    {
        ModbusState state = _modbus(Ptr);
        if (state == null)
        {
            return false;
        }
        lock (state)
        {
            modbus_close(state.Ctx);
            return true;
        }
    }

    public static bool bbs(WVCModbus* Ptr, int Address, bool DefaultValue)
    {
        ModbusState state = _modbus(Ptr);
        if (state == null)
        {
            return DefaultValue;
        }
        byte bit = 0;
        lock (state)
        {
            return modbus_read_bits(state.Ctx, Address, 1, &bit) == 1 ? bit != 0 : DefaultValue;
        }
    }

    public static short bbt(WVCModbus* Ptr, int Address, short DefaultValue)
    {
        ModbusState state = _modbus(Ptr);
        if (state == null)
        {
            return DefaultValue;
        }
        ushort register = 0;
        lock (state)
        {
            return modbus_read_registers(state.Ctx, Address, 1, &register) == 1 ? (short)register : DefaultValue;
        }
    }

    public static float bbu(WVCModbus* Ptr, int Address, float DefaultValue)
    {
        ModbusState state = _modbus(Ptr);
        if (state == null)
        {
            return DefaultValue;
        }
        ushort* registers = stackalloc ushort[2];
        lock (state)
        {
            return modbus_read_registers(state.Ctx, Address, 2, registers) == 2 ? BitConverter.Int32BitsToSingle((registers[0] << 16) | registers[1]) : DefaultValue;
        }
    }

    public static void bbv(WVCModbus* Ptr, int Address, bool Value)
    {
        ModbusState state = _modbus(Ptr);
        if (state != null)
        {
            lock (state)
            {
                modbus_write_bit(state.Ctx, Address, Value ? 1 : 0);
            }
        }
    }

    public static void bbw(WVCModbus* Ptr, int Address, short Value)
    {
        ModbusState state = _modbus(Ptr);
        if (state != null)
        {
            lock (state)
            {
                modbus_write_register(state.Ctx, Address, (ushort)Value);
            }
        }
    }

    public static void bbx(WVCModbus* Ptr, int Address, float Value)
    {
        ModbusState state = _modbus(Ptr);
        if (state != null)
        {
            int bits = BitConverter.SingleToInt32Bits(Value);
            ushort* registers = stackalloc ushort[] { (ushort)(bits >> 16), (ushort)bits };
            lock (state)
            {
                modbus_write_registers(state.Ctx, Address, 2, registers);
            }
        }
    }
}
