using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public partial class BinaryOperations
{
    private sealed partial class PointerNode : SizedValue
    {
        /// <summary>
        /// Nulls are rejected up front. If TargetType is a value type, the whole object is marshalled as a
        /// structure and the switch is skipped. Otherwise only the primitive type codes below are
        /// written, and anything else throws ArgumentException.
        /// </summary>
        public override void WriteValue(object value)
        {
            if (value == null)
            {
                throw new ArgumentException();
            }
            if (TargetType.IsValueType)
            {
                // Passing false means whatever is already at Address is overwritten without first being
                // released.
                Marshal.StructureToPtr(value, Address, false);
                return;
            }
            switch (Type.GetTypeCode(value.GetType()))
            {
                // A char is written as 16 bits, the same width ReadChar reads back.
                case TypeCode.Char:
                    Marshal.WriteInt16(Address, Convert.ToChar(value));
                    return;
                case TypeCode.SByte:
                    Marshal.WriteByte(Address, (byte)Convert.ToSByte(value));
                    return;
                case TypeCode.Byte:
                    Marshal.WriteByte(Address, Convert.ToByte(value));
                    return;
                case TypeCode.Int16:
                    Marshal.WriteInt16(Address, Convert.ToInt16(value));
                    return;
                // Unsigned values are cast to the signed type of the same width, so the bits are
                // unchanged. For example, ushort 65535 is stored as short -1, which is the same
                // bytes 0xFFFF.
                case TypeCode.UInt16:
                    Marshal.WriteInt16(Address, (short)Convert.ToUInt16(value));
                    return;
                case TypeCode.Int32:
                    Marshal.WriteInt32(Address, Convert.ToInt32(value));
                    return;
                case TypeCode.UInt32:
                    Marshal.WriteInt32(Address, (int)Convert.ToUInt32(value));
                    return;
                case TypeCode.Int64:
                    Marshal.WriteInt64(Address, Convert.ToInt64(value));
                    return;
                case TypeCode.UInt64:
                    Marshal.WriteInt64(Address, (long)Convert.ToUInt64(value));
                    return;
                // Floats are stored bit for bit, not converted numerically. For example, 1.0f is
                // written as the int 0x3F800000.
                case TypeCode.Single:
                    {
                        byte[] bytes = BitConverter.GetBytes(Convert.ToSingle(value));
                        Marshal.WriteInt32(Address, BitConverter.ToInt32(bytes, 0));
                        return;
                    }
                case TypeCode.Double:
                    {
                        byte[] bytes = BitConverter.GetBytes(Convert.ToDouble(value));
                        Marshal.WriteInt64(Address, BitConverter.ToInt64(bytes, 0));
                        return;
                    }
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Each read casts its result back to the signed or unsigned type, so a stored 0xFF reads
        /// as sbyte -1 or as byte 255.
        /// </summary>
        public override sbyte ReadSByte()
        {
            return (sbyte)Marshal.ReadByte(Address);
        }

        public override short ReadInt16()
        {
            return Marshal.ReadInt16(Address);
        }

        public override int ReadInt32()
        {
            return Marshal.ReadInt32(Address);
        }

        public override long ReadInt64()
        {
            return Marshal.ReadInt64(Address);
        }

        public override char ReadChar()
        {
            return (char)Marshal.ReadInt16(Address);
        }

        public override byte ReadByte()
        {
            return Marshal.ReadByte(Address);
        }

        public override ushort ReadUInt16()
        {
            return (ushort)Marshal.ReadInt16(Address);
        }

        public override uint ReadUInt32()
        {
            return (uint)Marshal.ReadInt32(Address);
        }

        public override ulong ReadUInt64()
        {
            return (ulong)Marshal.ReadInt64(Address);
        }

        public override float ReadSingle()
        {
            byte[] bytes = BitConverter.GetBytes(Marshal.ReadInt32(Address));
            return BitConverter.ToSingle(bytes, 0);
        }

        public override double ReadDouble()
        {
            byte[] bytes = BitConverter.GetBytes(Marshal.ReadInt64(Address));
            return BitConverter.ToDouble(bytes, 0);
        }

        /// <summary>
        /// The number of bytes read follows the pointer width of the process: 4 on 32-bit and 8 on
        /// 64-bit.
        /// </summary>
        public override nint ReadIntPtr()
        {
            long value;
            if (IntPtr.Size == 4)
            {
                value = Marshal.ReadInt32(Address);
            }
            else
            {
                value = Marshal.ReadInt64(Address);
            }
            return new IntPtr(value);
        }

        public override nuint ReadUIntPtr()
        {
            long value;
            if (IntPtr.Size == 4)
            {
                // The uint cast zero-extends the value, so 0xFFFFFFFF stays 4294967295 instead of
                // becoming -1.
                value = (uint)Marshal.ReadInt32(Address);
            }
            else
            {
                value = Marshal.ReadInt64(Address);
            }
            return new UIntPtr((ulong)value);
        }
    }

    /// <summary>
    /// Holds a fixed tag, offset and length, which are set only by the constructor.
    /// </summary>
    private sealed class ExecutionFrame
    {
        private byte tag;
        private int offset;
        private int length;

        public ExecutionFrame(byte tag, int offset, int length)
        {
            this.tag = tag;
            this.offset = offset;
            this.length = length;
        }

        public byte GetTag()
        {
            return this.tag;
        }

        public int GetOffset()
        {
            return this.offset;
        }

        public int GetLength()
        {
            return this.length;
        }
    }

    private sealed class BasicBlock
    {
        private int start;
        private int end;
        private List<ExecutionFrame> segments;

        public int GetStart()
        {
            return this.start;
        }

        public int GetEnd()
        {
            return this.end;
        }

        /// <summary>
        /// Orders blocks by start ascending. For equal starts, the larger end sorts first, so an
        /// enclosing block comes before a nested one: [0,10] sorts before [0,5]. A non-null block
        /// sorts after null.
        /// </summary>
        public int CompareRange(BasicBlock other)
        {
            if (other == null)
            {
                return 1;
            }
            int result = this.start.CompareTo(other.GetStart());
            if (result == 0)
            {
                result = other.GetEnd().CompareTo(this.end);
            }
            return result;
        }

        public void AddSegment(byte tag, int offset, int length)
        {
            this.segments.Add(new ExecutionFrame(tag, offset, length));
        }

        /// <summary>
        /// Returns the live list, not a copy, so changes to it change this block.
        /// </summary>
        public List<ExecutionFrame> GetSegments()
        {
            return this.segments;
        }
    }

    internal delegate void OpcodeHandler();
}
