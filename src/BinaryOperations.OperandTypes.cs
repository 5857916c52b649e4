/*
 * Models the operands of an IL interpreter's binary operations as a class tree and picks the
 * result type of a binary operation from two operands. Operand declares every access an operand
 * may offer, ErrorNode makes each one throw InvalidOperationException, and the concrete classes
 * override only what they support. NumberValue derives all its numeric conversions from two
 * properties, Whole and Real, so a number class need supply only those and its identity members.
 * GetBinaryResultType reads GetTypeCode and GetClrType from both operands, which is why pointers
 * report an unsigned code and native ints report the signed code of their width. The partial-class
 * constructors at the end store their arguments, and EnumValue's also validates and wraps its
 * value.
 */
using System;
using System.Reflection;

public partial class BinaryOperations
{
	/// <summary>
	/// The result type of a binary IL operation: int32 and int64 with their own kind, native int
	/// (with int32) by the pointer width, float32 and float64 (mixed gives float64), a pointer with an
	/// integer gives the pointer, two pointers their native int difference. Any other pair throws.
	/// </summary>
	private static TypeCode GetBinaryResultType(Operand left, Operand right)
	{
		// The code a PointerResult reports, UInt32 or UInt64 by pointer width; any operand with
		// this code is handled as a pointer below.
		TypeCode pointer = IntPtr.Size == 4 ? TypeCode.UInt32 : TypeCode.UInt64;
		// The signed code of the same width, which IntPtrValue and NativeUIntValue also report, so
		// on 64-bit a native int shows up here as Int64.
		TypeCode native = IntPtr.Size == 4 ? TypeCode.Int32 : TypeCode.Int64;
		TypeCode a = left.GetTypeCode();
		TypeCode b = right.GetTypeCode();
		bool isFloat(TypeCode code) => code == TypeCode.Single || code == TypeCode.Double;
		// Native ints are recognised by CLR type rather than by code, because their code is the
		// same as that of a plain int32 or int64.
		bool isNativeInt(Operand operand) => operand.GetClrType() == typeof(IntPtr) || operand.GetClrType() == typeof(UIntPtr);
		// Equal codes: two pointers give their native int difference, e.g. two UInt64 pointers on
		// 64-bit give Int64; Int32, Int64, Single and Double give themselves; any other shared
		// code falls through to the throw.
		if (a == b)
		{
			if (a == pointer)
				return native;
			if (a == TypeCode.Int32 || a == TypeCode.Int64 || isFloat(a))
				return a;
		}
		else if (isFloat(a) && isFloat(b))
		{
			// The codes differ and both are floats, so one is Single and the other Double.
			return TypeCode.Double;
		}
		else if (a == pointer || b == pointer)
		{
			// The non-pointer side must be Int32 or the native code; on 64-bit a pointer with a
			// plain Int64Value also passes, since native is Int64 there.
			TypeCode other = a == pointer ? b : a;
			if (other == TypeCode.Int32 || other == native)
				return pointer;
		}
		else if ((isNativeInt(left) || isNativeInt(right)) && (a == TypeCode.Int32 || b == TypeCode.Int32))
		{
			// Reached on 64-bit for an IntPtrValue (Int64) with an Int32Value, giving Int64. On
			// 32-bit the same pair has equal Int32 codes and is settled by the first branch.
			return native;
		}
		// Pairs such as Int32 with a plain Int64, or an integer with a float, end here.
		throw new InvalidOperationException();
	}

	/// <summary>
	/// Callers may invoke any member on any operand; the members a subclass does not support throw
	/// instead of returning a default.
	/// </summary>
	private abstract class Operand
	{
		public abstract Type GetClrType();
		public abstract Operand Clone();
		public abstract object GetValue();
		public abstract void SetValue(object value);
		public abstract TypeCode GetTypeCode();
		/// <summary>The value read as unsigned, for the float paths of the unsigned operations.</summary>
		public abstract Operand Normalize();
		public abstract bool ToBoolean();
		public abstract sbyte ToSByte();
		public abstract short ToInt16();
		public abstract int ToInt32();
		public abstract long ToInt64();
		public abstract byte ToByte();
		public abstract ushort ToUInt16();
		public abstract uint ToUInt32();
		public abstract ulong ToUInt64();
		public abstract float ToSingle();
		public abstract double ToDouble();
		public abstract IntPtr ToNativeInt();
		public abstract UIntPtr ToNativeUInt();
		public abstract unsafe void* ToPointer();
		public abstract object ChangeType(Type type, bool isUnsigned);
		public abstract void WriteValue(object value);
		public abstract sbyte ReadSByte();
		public abstract short ReadInt16();
		public abstract int ReadInt32();
		public abstract long ReadInt64();
		public abstract char ReadChar();
		public abstract byte ReadByte();
		public abstract ushort ReadUInt16();
		public abstract uint ReadUInt32();
		public abstract ulong ReadUInt64();
		public abstract float ReadSingle();
		public abstract double ReadDouble();
		public abstract nint ReadIntPtr();
		public abstract nuint ReadUIntPtr();
	}

	/// <summary>
	/// The base of the operands: what an operand does not support fails.
	/// </summary>
	private abstract class ErrorNode : Operand
	{
		/// <summary>
		/// GetClrType, Clone and GetValue stay abstract here, so every concrete operand must at
		/// least report its type, copy itself and give its value.
		/// </summary>
		public override void SetValue(object value) => throw new InvalidOperationException();
		public override TypeCode GetTypeCode() => throw new InvalidOperationException();
		public override Operand Normalize() => throw new InvalidOperationException();
		public override bool ToBoolean() => throw new InvalidOperationException();
		public override sbyte ToSByte() => throw new InvalidOperationException();
		public override short ToInt16() => throw new InvalidOperationException();
		public override int ToInt32() => throw new InvalidOperationException();
		public override long ToInt64() => throw new InvalidOperationException();
		public override byte ToByte() => throw new InvalidOperationException();
		public override ushort ToUInt16() => throw new InvalidOperationException();
		public override uint ToUInt32() => throw new InvalidOperationException();
		public override ulong ToUInt64() => throw new InvalidOperationException();
		public override float ToSingle() => throw new InvalidOperationException();
		public override double ToDouble() => throw new InvalidOperationException();
		public override IntPtr ToNativeInt() => throw new InvalidOperationException();
		public override UIntPtr ToNativeUInt() => throw new InvalidOperationException();
		public override unsafe void* ToPointer() => throw new InvalidOperationException();
		public override object ChangeType(Type type, bool isUnsigned) => throw new InvalidOperationException();
		public override void WriteValue(object value) => throw new InvalidOperationException();
		public override sbyte ReadSByte() => throw new InvalidOperationException();
		public override short ReadInt16() => throw new InvalidOperationException();
		public override int ReadInt32() => throw new InvalidOperationException();
		public override long ReadInt64() => throw new InvalidOperationException();
		public override char ReadChar() => throw new InvalidOperationException();
		public override byte ReadByte() => throw new InvalidOperationException();
		public override ushort ReadUInt16() => throw new InvalidOperationException();
		public override uint ReadUInt32() => throw new InvalidOperationException();
		public override ulong ReadUInt64() => throw new InvalidOperationException();
		public override float ReadSingle() => throw new InvalidOperationException();
		public override double ReadDouble() => throw new InvalidOperationException();
		public override nint ReadIntPtr() => throw new InvalidOperationException();
		public override nuint ReadUIntPtr() => throw new InvalidOperationException();
	}

	/// <summary>
	/// A number on the evaluation stack. The conversions are unchecked, as IL's conv.* are: integers
	/// keep their low bits, floats are truncated toward zero.
	/// </summary>
	private abstract class NumberValue : ErrorNode
	{
		/// <summary>
		/// The integer view: the number itself for integers, the float cast to long for floats, and
		/// the address bits for pointers; each integer conversion below narrows this.
		/// </summary>
		protected abstract long Whole { get; }
		protected abstract double Real { get; }

		/// <summary>
		/// A nonzero test on the float view, so 0.5 is true, and NaN is true as well because NaN !=
		/// 0.
		/// </summary>
		public override bool ToBoolean() => Real != 0;
		/// <summary>
		/// Example: SingleValue 300.7f has Whole 300, whose low byte 0x2C makes ToSByte return 44.
		/// </summary>
		public override sbyte ToSByte() => unchecked((sbyte)Whole);
		public override short ToInt16() => unchecked((short)Whole);
		public override int ToInt32() => unchecked((int)Whole);
		public override long ToInt64() => Whole;
		public override byte ToByte() => unchecked((byte)Whole);
		public override ushort ToUInt16() => unchecked((ushort)Whole);
		public override uint ToUInt32() => unchecked((uint)Whole);
		public override ulong ToUInt64() => unchecked((ulong)Whole);
		public override float ToSingle() => (float)Real;
		public override double ToDouble() => Real;
		/// <summary>
		/// Picks the 32- or 64-bit path by pointer width, so on 32-bit an Int64Value 0x100000005
		/// becomes IntPtr 5.
		/// </summary>
		public override IntPtr ToNativeInt() => new IntPtr(IntPtr.Size == 4 ? ToInt32() : ToInt64());
		public override UIntPtr ToNativeUInt() => new UIntPtr(IntPtr.Size == 4 ? ToUInt32() : ToUInt64());
		public override unsafe void* ToPointer() => ToNativeInt().ToPointer();

		/// <summary>
		/// The value as the primitive type <paramref name="type"/>; isUnsigned reads it as unsigned
		/// where that changes the result, on the way to a float.
		/// </summary>
		public override object ChangeType(Type type, bool isUnsigned)
		{
			// Type.GetTypeCode gives Object for IntPtr and UIntPtr, so those miss the switch and
			// are handled after it.
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean: return ToBoolean();
				case TypeCode.Char: return (char)ToUInt16();
				case TypeCode.SByte: return ToSByte();
				case TypeCode.Byte: return ToByte();
				case TypeCode.Int16: return ToInt16();
				case TypeCode.UInt16: return ToUInt16();
				case TypeCode.Int32: return ToInt32();
				case TypeCode.UInt32: return ToUInt32();
				case TypeCode.Int64: return ToInt64();
				case TypeCode.UInt64: return ToUInt64();
				// For unsigned conversions the integer is first re-read as unsigned: an Int32Value
				// -1 gives 4294967295.0 rather than -1.0. Floats return themselves from Normalize,
				// so they are unaffected.
				case TypeCode.Single: return (isUnsigned ? Normalize() : this).ToSingle();
				case TypeCode.Double: return (isUnsigned ? Normalize() : this).ToDouble();
			}
			if (type == typeof(IntPtr))
				return ToNativeInt();
			if (type == typeof(UIntPtr))
				return ToNativeUInt();
			// Decimal, DateTime, strings and any other type outside the cases above fail here.
			throw new InvalidCastException();
		}
	}

	private sealed class Int32Value : NumberValue
	{
		private int Value;

		public Int32Value(int value)
		{
			Value = value;
		}

		protected override long Whole => Value;
		protected override double Real => Value;
		public override Type GetClrType() => typeof(int);
		public override TypeCode GetTypeCode() => TypeCode.Int32;
		public override Operand Clone() => new Int32Value(Value);
		public override object GetValue() => Value;
		/// <summary>
		/// Convert.ToInt32 is checked, so setting a long outside the int range throws
		/// OverflowException instead of truncating.
		/// </summary>
		public override void SetValue(object value) => Value = Convert.ToInt32(value);
		/// <summary>
		/// Reinterprets the bits as uint before widening to double, so -2 normalizes to 4294967294.
		/// </summary>
		public override Operand Normalize() => new DoubleValue(unchecked((uint)Value));
		/// <summary>An int32 widens to an unsigned int64 with zeros, as conv.u8 does.</summary>
		public override ulong ToUInt64() => unchecked((uint)Value);
	}

	private sealed class Int64Value : NumberValue
	{
		private long Value;

		public Int64Value(long value)
		{
			Value = value;
		}

		protected override long Whole => Value;
		protected override double Real => Value;
		public override Type GetClrType() => typeof(long);
		public override TypeCode GetTypeCode() => TypeCode.Int64;
		public override Operand Clone() => new Int64Value(Value);
		public override object GetValue() => Value;
		public override void SetValue(object value) => Value = Convert.ToInt64(value);
		/// <summary>
		/// The same for int64: -1 normalizes to about 1.8446744073709552E19.
		/// </summary>
		public override Operand Normalize() => new DoubleValue(unchecked((ulong)Value));
	}

	private sealed class SingleValue : NumberValue
	{
		private float Value;

		public SingleValue(float value)
		{
			Value = value;
		}

		protected override long Whole => unchecked((long)Value);
		protected override double Real => Value;
		public override Type GetClrType() => typeof(float);
		public override TypeCode GetTypeCode() => TypeCode.Single;
		public override Operand Clone() => new SingleValue(Value);
		public override object GetValue() => Value;
		public override void SetValue(object value) => Value = Convert.ToSingle(value);
		/// <summary>
		/// Floats carry no signedness, so the unsigned reading leaves them as they are.
		/// </summary>
		public override Operand Normalize() => this;
		/// <summary>
		/// Returns the stored float directly instead of going through the double in Real.
		/// </summary>
		public override float ToSingle() => Value;
	}

	private sealed class DoubleValue : NumberValue
	{
		private double Value;

		public DoubleValue(double value)
		{
			Value = value;
		}

		protected override long Whole => unchecked((long)Value);
		protected override double Real => Value;
		public override Type GetClrType() => typeof(double);
		public override TypeCode GetTypeCode() => TypeCode.Double;
		public override Operand Clone() => new DoubleValue(Value);
		public override object GetValue() => Value;
		public override void SetValue(object value) => Value = Convert.ToDouble(value);
		public override Operand Normalize() => this;
	}

	/// <summary>
	/// An unmanaged pointer, boxed as System.Reflection.Pointer, with its pointer type. It counts as
	/// the unsigned integer of the pointer's width.
	/// </summary>
	private sealed class PointerResult : NumberValue
	{
		/// <summary>
		/// Clone passes this same boxed object to the copy rather than duplicating it.
		/// </summary>
		private object Boxed;
		private Type PointerType;

		public PointerResult(object boxed, Type pointerType)
		{
			Boxed = boxed;
			PointerType = pointerType;
		}

		/// <summary>
		/// Unboxes to void*, takes the bits through UIntPtr as unsigned, then reinterprets them as
		/// long, so an address with the top bit set yields a negative Whole.
		/// </summary>
		protected override unsafe long Whole => unchecked((long)new UIntPtr(Pointer.Unbox(Boxed)).ToUInt64());
		/// <summary>
		/// Uses the unsigned view, so that same high address becomes a large positive double.
		/// </summary>
		protected override double Real => ToUInt64();
		public override Type GetClrType() => PointerType;
		/// <summary>
		/// Matches the pointer code that GetBinaryResultType tests for.
		/// </summary>
		public override TypeCode GetTypeCode() => IntPtr.Size == 4 ? TypeCode.UInt32 : TypeCode.UInt64;
		public override Operand Clone() => new PointerResult(Boxed, PointerType);
		public override object GetValue() => Boxed;
		/// <summary>
		/// Stores the object exactly as given; GetValue returns it unchanged.
		/// </summary>
		public override void SetValue(object value) => Boxed = value;
		public override unsafe void* ToPointer() => Pointer.Unbox(Boxed);
	}

	private sealed partial class DelegatingValue
	{
		public DelegatingValue(Operand target)
		{
			Target = target;
		}
	}

	private sealed partial class CastNode
	{
		public CastNode(Operand first, Operand second)
		{
			First = first;
			Second = second;
		}
	}

	private sealed partial class FieldAddressNode
	{
		public FieldAddressNode(FieldInfo field, object instance)
		{
			Field = field;
			Instance = instance;
		}
	}

	private sealed partial class ArrayBlock
	{
		public ArrayBlock(Array array, int index)
		{
			ArrayObject = array;
			Index = index;
		}
	}

	private sealed partial class MethodValue
	{
		public MethodValue(MethodBase method)
		{
			Method = method;
		}
	}

	private sealed partial class EnumValue
	{
		public EnumValue(Enum value)
		{
			// Goes through SetValue so the null check and the wrapping of the underlying integer
			// happen at construction just as on any later set.
			SetValue(value);
		}
	}

	private sealed partial class PointerNode
	{
		public PointerNode(IntPtr address, Type targetType)
		{
			Address = address;
			TargetType = targetType;
		}
	}
}
