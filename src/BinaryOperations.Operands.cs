/*
 * Implements the operands that stand for locations and special values rather than plain numbers.
 * Field, array-element and delegating operands read and write through to the object they refer to,
 * so two operands over the same target see each other's writes, and CastNode copies each write
 * into a second operand. IntPtrValue, NativeUIntValue and EnumValue keep their own value together
 * with an Int32Value or Int64Value mirror and pass numeric conversions to that mirror, so they
 * convert exactly as the int of matching width does. PointerNode marshals a structure out of its
 * address for GetValue.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;

public partial class BinaryOperations
{
	private abstract partial class SizedValue : ErrorNode
	{
		/// <summary>
		/// Protected and empty, so a SizedValue can only be built through a subclass.
		/// </summary>
		protected SizedValue()
		{
		}
	}

	private sealed partial class DelegatingValue : SizedValue
	{
		/// <summary>
		/// Shared, not copied: Clone hands this same Target to the new node.
		/// </summary>
		private Operand Target;

		override public Type GetClrType()
		{
			return Target.GetClrType();
		}

		override public Operand Clone()
		{
			return new DelegatingValue(Target);
		}

		override public object GetValue()
		{
			return Target.GetValue();
		}

		override public void SetValue(object value)
		{
			Target.SetValue(value);
		}

		override public bool ToBoolean()
		{
			return Target != null;
		}
	}

	private sealed partial class CastNode : SizedValue
	{
		private Operand First;
		private Operand Second;

		override public Type GetClrType()
		{
			return First.GetClrType();
		}

		override public Operand Clone()
		{
			return new CastNode(First, Second);
		}

		override public object GetValue()
		{
			return First.GetValue();
		}

		override public void SetValue(object value)
		{
			// Order matters: Second receives First's value after First has stored it, so it gets
			// any conversion First applied, e.g. an Int32Value First turns 5L into int 5 before
			// Second sees it.
			First.SetValue(value);
			Second.SetValue(First.GetValue());
		}

		override public bool ToBoolean()
		{
			return First != null;
		}
	}

	private sealed partial class FieldAddressNode : SizedValue
	{
		/// <summary>
		/// The field is read and written live through reflection on each call; Instance is the
		/// owning object and is ignored for static fields.
		/// </summary>
		private FieldInfo Field;
		private object Instance;

		override public Type GetClrType()
		{
			return Field.FieldType;
		}

		override public Operand Clone()
		{
			return new FieldAddressNode(Field, Instance);
		}

		override public object GetValue()
		{
			return Field.GetValue(Instance);
		}

		override public void SetValue(object value)
		{
			Field.SetValue(Instance, value);
		}
	}

	private sealed partial class ArrayBlock : SizedValue
	{
		/// <summary>
		/// The array and index are kept rather than the element, so GetValue and SetValue always
		/// see the current contents, and an out-of-range Index throws only when accessed.
		/// </summary>
		private Array ArrayObject;
		private int Index;

		override public Type GetClrType()
		{
			return ArrayObject.GetType().GetElementType();
		}

		override public Operand Clone()
		{
			return new ArrayBlock(ArrayObject, Index);
		}

		override public object GetValue()
		{
			return ArrayObject.GetValue(Index);
		}

		override public void SetValue(object value)
		{
			ArrayObject.SetValue(value, Index);
		}

		override public UIntPtr ToNativeUInt()
		{
			// Builds a method taking (array, int) that loads the element's managed address with
			// ldelema and turns it into an unsigned native int with conv.u; the method is emitted
			// anew on every call.
			Type[] types = new Type[] { ArrayObject.GetType(), typeof(int) };
			// skipVisibility true together with the owning module lets the emitted code use
			// element types this class could otherwise not reach.
			DynamicMethod getter = new DynamicMethod("", typeof(UIntPtr), types, typeof(BinaryOperations).Module, true);
			ILGenerator ilgenerator = getter.GetILGenerator();
			ilgenerator.Emit(OpCodes.Ldarg, 0);
			ilgenerator.Emit(OpCodes.Ldarg, 1);
			ilgenerator.Emit(OpCodes.Ldelema, ArrayObject.GetType().GetElementType());
			ilgenerator.Emit(OpCodes.Conv_U);
			ilgenerator.Emit(OpCodes.Ret);
			// Invoke returns the UIntPtr boxed, and the cast unboxes it.
			return (UIntPtr)getter.Invoke(null, new object[] { ArrayObject, Index });
		}
	}

	private sealed partial class MethodValue : ErrorNode
	{
		private MethodBase Method;

		override public Type GetClrType()
		{
			return typeof(MethodBase);
		}

		override public Operand Clone()
		{
			return new MethodValue(Method);
		}

		override public object GetValue()
		{
			return Method;
		}

		override public void SetValue(object value)
		{
			Method = (MethodBase)value;
		}

		override public bool ToBoolean()
		{
			return Method != null;
		}

		override public IntPtr ToNativeInt()
		{
			// The native entry address taken from the method's runtime handle.
			return Method.MethodHandle.GetFunctionPointer();
		}
	}

	private sealed class IntPtrValue : ErrorNode
	{
		private IntPtr Address;
		/// <summary>
		/// Mirror of Address as an Int32Value or Int64Value by pointer width; the constructor and
		/// SetValue both rebuild it, so it stays in step with Address.
		/// </summary>
		private Operand Inner;

		public IntPtrValue(IntPtr value)
		{
			Address = value;
			Inner = WrapIntPtr(Address);
		}

		private static Operand WrapIntPtr(IntPtr value)
		{
			if (IntPtr.Size == 4)
			{
				return new Int32Value(value.ToInt32());
			}
			return new Int64Value(value.ToInt64());
		}

		override public Type GetClrType()
		{
			return typeof(IntPtr);
		}

		override public TypeCode GetTypeCode()
		{
			// Reports Int32 or Int64 rather than a pointer code, so GetBinaryResultType recognises
			// it as a native int only through its CLR type.
			return Inner.GetTypeCode();
		}

		override public Operand Clone()
		{
			return new IntPtrValue(Address);
		}

		override public object GetValue()
		{
			return Address;
		}

		override public void SetValue(object value)
		{
			// An unboxing cast: any value that is not a boxed IntPtr throws InvalidCastException.
			Address = (IntPtr)value;
			Inner = WrapIntPtr(Address);
		}

		override public bool ToBoolean()
		{
			return Address != IntPtr.Zero;
		}

		override public sbyte ToSByte()
		{
			return Inner.ToSByte();
		}

		override public short ToInt16()
		{
			return Inner.ToInt16();
		}

		override public int ToInt32()
		{
			return Inner.ToInt32();
		}

		override public long ToInt64()
		{
			return Inner.ToInt64();
		}

		override public byte ToByte()
		{
			return Inner.ToByte();
		}

		override public ushort ToUInt16()
		{
			return Inner.ToUInt16();
		}

		override public uint ToUInt32()
		{
			return Inner.ToUInt32();
		}

		override public ulong ToUInt64()
		{
			return Inner.ToUInt64();
		}

		override public float ToSingle()
		{
			return Inner.ToSingle();
		}

		override public double ToDouble()
		{
			return Inner.ToDouble();
		}

		override public IntPtr ToNativeInt()
		{
			// Returns the stored address directly instead of rebuilding it from the mirror.
			return Address;
		}

		override public UIntPtr ToNativeUInt()
		{
			return Inner.ToNativeUInt();
		}

		override unsafe public void* ToPointer()
		{
			return Address.ToPointer();
		}

		override public object ChangeType(Type type, bool isUnsigned)
		{
			return Inner.ChangeType(type, isUnsigned);
		}
	}

	private sealed class NativeUIntValue : ErrorNode
	{
		private UIntPtr Address;
		private Operand Inner;

		public NativeUIntValue(UIntPtr value)
		{
			Address = value;
			Inner = WrapUIntPtr(Address);
		}

		private static Operand WrapUIntPtr(UIntPtr value)
		{
			if (IntPtr.Size == 4)
			{
				// Reinterprets the unsigned bits as signed: on 32-bit, 0xFFFFFFFF is held as
				// Int32Value -1.
				return new Int32Value((int)value.ToUInt32());
			}
			return new Int64Value((long)value.ToUInt64());
		}

		override public Type GetClrType()
		{
			return typeof(UIntPtr);
		}

		override public TypeCode GetTypeCode()
		{
			return Inner.GetTypeCode();
		}

		override public Operand Clone()
		{
			return new NativeUIntValue(Address);
		}

		override public object GetValue()
		{
			return Address;
		}

		override public void SetValue(object value)
		{
			Address = (UIntPtr)value;
			Inner = WrapUIntPtr(Address);
		}

		override public bool ToBoolean()
		{
			return Address != UIntPtr.Zero;
		}

		override public sbyte ToSByte()
		{
			return Inner.ToSByte();
		}

		override public short ToInt16()
		{
			return Inner.ToInt16();
		}

		override public int ToInt32()
		{
			return Inner.ToInt32();
		}

		override public long ToInt64()
		{
			return Inner.ToInt64();
		}

		override public byte ToByte()
		{
			return Inner.ToByte();
		}

		override public ushort ToUInt16()
		{
			return Inner.ToUInt16();
		}

		override public uint ToUInt32()
		{
			return Inner.ToUInt32();
		}

		override public ulong ToUInt64()
		{
			return Inner.ToUInt64();
		}

		override public float ToSingle()
		{
			return Inner.ToSingle();
		}

		override public double ToDouble()
		{
			// Signed through the mirror: the 32-bit example above gives -1.0 here, while ToUInt64
			// gives 4294967295 because Int32Value zero-extends.
			return Inner.ToDouble();
		}

		override public IntPtr ToNativeInt()
		{
			return Inner.ToNativeInt();
		}

		override public UIntPtr ToNativeUInt()
		{
			return Address;
		}

		override unsafe public void* ToPointer()
		{
			return Address.ToPointer();
		}

		override public object ChangeType(Type type, bool isUnsigned)
		{
			// With isUnsigned true the float targets go through Normalize, so that same value
			// converts to 4294967295.0.
			return Inner.ChangeType(type, isUnsigned);
		}
	}

	private sealed partial class EnumValue : ErrorNode
	{
		private Enum EnumObject;
		private Operand Underlying;

		private static Operand WrapEnum(Enum value)
		{
			// Enum.GetTypeCode gives the code of the underlying integer type. Widths up to 32 bits
			// go into an Int32Value, as on the IL stack, and 64-bit ones into an Int64Value.
			TypeCode typecode = value.GetTypeCode();
			switch (typecode)
			{
			case TypeCode.SByte:
			case TypeCode.Int16:
			case TypeCode.Int32:
				return new Int32Value(Convert.ToInt32(value));
			case TypeCode.Byte:
			case TypeCode.UInt16:
			case TypeCode.UInt32:
				// Unsigned 32-bit values keep their bits: an underlying value of 4294967295 is
				// held as -1.
				return new Int32Value((int)Convert.ToUInt32(value));
			case TypeCode.Int64:
				return new Int64Value(Convert.ToInt64(value));
			case TypeCode.UInt64:
				return new Int64Value((long)Convert.ToUInt64(value));
			default:
				// Any other underlying code, such as Char or Boolean, throws.
				throw new InvalidOperationException();
			}
		}

		override public Operand Normalize()
		{
			return Underlying.Normalize();
		}

		override public Type GetClrType()
		{
			return EnumObject.GetType();
		}

		override public TypeCode GetTypeCode()
		{
			return Underlying.GetTypeCode();
		}

		override public Operand Clone()
		{
			return new EnumValue(EnumObject);
		}

		override public object GetValue()
		{
			return EnumObject;
		}

		override public void SetValue(object value)
		{
			if (value == null)
			{
				throw new ArgumentException();
			}
			// A value that is not an Enum throws InvalidCastException here, before Underlying is
			// replaced.
			EnumObject = (Enum)value;
			Underlying = WrapEnum(EnumObject);
		}

		override public byte ToByte()
		{
			return Underlying.ToByte();
		}

		override public sbyte ToSByte()
		{
			return Underlying.ToSByte();
		}

		override public short ToInt16()
		{
			return Underlying.ToInt16();
		}

		override public ushort ToUInt16()
		{
			return Underlying.ToUInt16();
		}

		override public int ToInt32()
		{
			return Underlying.ToInt32();
		}

		override public uint ToUInt32()
		{
			return Underlying.ToUInt32();
		}

		override public long ToInt64()
		{
			return Underlying.ToInt64();
		}

		override public ulong ToUInt64()
		{
			return Underlying.ToUInt64();
		}

		override public float ToSingle()
		{
			return Underlying.ToSingle();
		}

		override public double ToDouble()
		{
			return Underlying.ToDouble();
		}

		override public IntPtr ToNativeInt()
		{
			// Picks the width as NumberValue does; on 32-bit only the low 32 bits of an underlying
			// int64 survive.
			if (IntPtr.Size == 4)
			{
				return new IntPtr(ToInt32());
			}
			return new IntPtr(ToInt64());
		}

		override public UIntPtr ToNativeUInt()
		{
			ulong value;
			if (IntPtr.Size == 4)
			{
				value = ToUInt32();
			}
			else
			{
				value = ToUInt64();
			}
			return new UIntPtr(value);
		}

		override public object ChangeType(Type type, bool isUnsigned)
		{
			return Underlying.ChangeType(type, isUnsigned);
		}
	}

	private sealed partial class PointerNode : SizedValue
	{
		private IntPtr Address;
		private Type TargetType;

		override public Type GetClrType()
		{
			return typeof(Pointer);
		}

		override public TypeCode GetTypeCode()
		{
			return TypeCode.Empty;
		}

		override public Operand Clone()
		{
			return new PointerNode(Address, TargetType);
		}

		override public object GetValue()
		{
			// Only value-type targets are copied out of memory as a structure; reference-type
			// targets throw.
			if (TargetType.IsValueType)
			{
				return Marshal.PtrToStructure(Address, TargetType);
			}
			throw new InvalidOperationException();
		}
	}
}
