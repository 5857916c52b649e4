/*
 * Implements subtraction, multiplication, division and remainder over Operand values, switching on
 * the TypeCode that GetBinaryResultType picks for the pair. In the integer cases, isUnsigned
 * chooses between signed and unsigned arithmetic, and unsigned results are reinterpreted
 * bit-for-bit into Int32Value or Int64Value. Subtract and Multiply also take checkOverflow, which
 * decides whether overflow wraps or throws OverflowException. In the floating-point cases,
 * isUnsigned only decides whether each operand goes through Normalize() before conversion.
 * Subtract alone accepts UInt32 and UInt64 result types, which it turns into a boxed pointer
 * result.
 */
using System;
using System.Reflection;

public partial class BinaryOperations
{
    /// <summary>
    /// Returns Int32Value, Int64Value, SingleValue or DoubleValue directly. For a UInt32 or UInt64
    /// result type it breaks out of the switch with an address and builds a PointerResult after the
    /// switch.
    /// </summary>
    private unsafe Operand Subtract(Operand left, Operand right, bool checkOverflow, bool isUnsigned)
    {
        TypeCode resultType = GetBinaryResultType(left, right);
        IntPtr address;

        switch (resultType)
        {
            case TypeCode.Int32:
            case TypeCode.UInt32:
            {
                int difference;
                if (isUnsigned)
                {
                    uint leftValue = left.ToUInt32();
                    uint rightValue = right.ToUInt32();
                    // The outer unchecked cast reinterprets the uint bits without throwing, so
                    // only the subtraction itself can overflow. For example, 1u - 2u wraps to
                    // 0xFFFFFFFF and is stored as -1, but with checkOverflow set it throws
                    // OverflowException.
                    difference = unchecked((int)(checkOverflow ? checked(leftValue - rightValue) : unchecked(leftValue - rightValue)));
                }
                else
                {
                    int leftValue = left.ToInt32();
                    int rightValue = right.ToInt32();
                    difference = checkOverflow ? checked(leftValue - rightValue) : unchecked(leftValue - rightValue);
                }

                // Both Int32 and UInt32 reach this point; only UInt32 goes on to be treated as an
                // address.
                if (resultType == TypeCode.Int32)
                    return new Int32Value(difference);

                // The 32-bit difference becomes the raw address that is boxed as a pointer below.
                address = new IntPtr(difference);
                break;
            }

            case TypeCode.Int64:
            case TypeCode.UInt64:
            {
                long difference;
                if (isUnsigned)
                {
                    ulong leftValue = left.ToUInt64();
                    ulong rightValue = right.ToUInt64();
                    difference = unchecked((long)(checkOverflow ? checked(leftValue - rightValue) : unchecked(leftValue - rightValue)));
                }
                else
                {
                    long leftValue = left.ToInt64();
                    long rightValue = right.ToInt64();
                    difference = checkOverflow ? checked(leftValue - rightValue) : unchecked(leftValue - rightValue);
                }

                if (resultType == TypeCode.Int64)
                    return new Int64Value(difference);

                // On a 32-bit process, new IntPtr(long) throws OverflowException when the
                // difference does not fit in 32 bits.
                address = new IntPtr(difference);
                break;
            }

            case TypeCode.Single:
            {
                float leftValue = (isUnsigned ? left.Normalize() : left).ToSingle();
                float rightValue = (isUnsigned ? right.Normalize() : right).ToSingle();
                return new SingleValue(leftValue - rightValue);
            }

            case TypeCode.Double:
            {
                double leftValue = (isUnsigned ? left.Normalize() : left).ToDouble();
                double rightValue = (isUnsigned ? right.Normalize() : right).ToDouble();
                return new DoubleValue(leftValue - rightValue);
            }

            default:
                throw new InvalidOperationException();
        }

        // The pointer type is taken from whichever operand's type code equals the result type. If
        // the operand picked is not a PointerResult, the cast throws InvalidCastException.
        PointerResult pointer = (PointerResult)(left.GetTypeCode() == resultType ? left : right);
        // Pointer.Box wraps the unmanaged address together with the operand's CLR type; it throws
        // ArgumentException if that type is not a pointer type.
        object boxed = Pointer.Box(address.ToPointer(), pointer.GetClrType());
        return new PointerResult(boxed, pointer.GetClrType());
    }

    /// <summary>
    /// Has no UInt32 or UInt64 case, so those result types fall to default and throw
    /// InvalidOperationException.
    /// </summary>
    private Operand Multiply(Operand left, Operand right, bool checkOverflow, bool isUnsigned)
    {
        switch (GetBinaryResultType(left, right))
        {
            case TypeCode.Int32:
            {
                int product;
                if (isUnsigned)
                {
                    uint leftValue = left.ToUInt32();
                    uint rightValue = right.ToUInt32();
                    // 0x10000u * 0x10000u wraps to 0 when unchecked and throws OverflowException
                    // when checkOverflow is set. The cast back to int never throws.
                    product = unchecked((int)(checkOverflow ? checked(leftValue * rightValue) : unchecked(leftValue * rightValue)));
                }
                else
                {
                    int leftValue = left.ToInt32();
                    int rightValue = right.ToInt32();
                    product = checkOverflow ? checked(leftValue * rightValue) : unchecked(leftValue * rightValue);
                }
                return new Int32Value(product);
            }

            case TypeCode.Int64:
            {
                long product;
                if (isUnsigned)
                {
                    ulong leftValue = left.ToUInt64();
                    ulong rightValue = right.ToUInt64();
                    product = unchecked((long)(checkOverflow ? checked(leftValue * rightValue) : unchecked(leftValue * rightValue)));
                }
                else
                {
                    long leftValue = left.ToInt64();
                    long rightValue = right.ToInt64();
                    product = checkOverflow ? checked(leftValue * rightValue) : unchecked(leftValue * rightValue);
                }
                return new Int64Value(product);
            }

            case TypeCode.Single:
            {
                float leftValue = (isUnsigned ? left.Normalize() : left).ToSingle();
                float rightValue = (isUnsigned ? right.Normalize() : right).ToSingle();
                return new SingleValue(leftValue * rightValue);
            }

            case TypeCode.Double:
            {
                double leftValue = (isUnsigned ? left.Normalize() : left).ToDouble();
                double rightValue = (isUnsigned ? right.Normalize() : right).ToDouble();
                return new DoubleValue(leftValue * rightValue);
            }

            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Takes no overflow flag. Integer division by zero throws DivideByZeroException, and
    /// int.MinValue / -1 or long.MinValue / -1 throws OverflowException.
    /// </summary>
    private Operand Divide(Operand left, Operand right, bool isUnsigned)
    {
        switch (GetBinaryResultType(left, right))
        {
            case TypeCode.Int32:
                if (isUnsigned)
                    return new Int32Value(unchecked((int)(left.ToUInt32() / right.ToUInt32())));
                // Signed integer division truncates toward zero, so -7 / 2 gives -3.
                return new Int32Value(left.ToInt32() / right.ToInt32());

            case TypeCode.Int64:
                if (isUnsigned)
                    return new Int64Value(unchecked((long)(left.ToUInt64() / right.ToUInt64())));
                return new Int64Value(left.ToInt64() / right.ToInt64());

            case TypeCode.Single:
            {
                float leftValue = (isUnsigned ? left.Normalize() : left).ToSingle();
                float rightValue = (isUnsigned ? right.Normalize() : right).ToSingle();
                // Floating-point division by zero does not throw; it yields infinity, or NaN for 0
                // / 0.
                return new SingleValue(leftValue / rightValue);
            }

            case TypeCode.Double:
            {
                double leftValue = (isUnsigned ? left.Normalize() : left).ToDouble();
                double rightValue = (isUnsigned ? right.Normalize() : right).ToDouble();
                return new DoubleValue(leftValue / rightValue);
            }

            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Uses the same dispatch as Divide, with the same DivideByZeroException for a zero integer
    /// divisor.
    /// </summary>
    private Operand Remainder(Operand left, Operand right, bool isUnsigned)
    {
        switch (GetBinaryResultType(left, right))
        {
            case TypeCode.Int32:
                if (isUnsigned)
                    return new Int32Value(unchecked((int)(left.ToUInt32() % right.ToUInt32())));
                // The sign of a signed remainder follows the dividend, so -7 % 2 is -1. On the
                // unsigned path the same bits, 0xFFFFFFF9, give 1.
                return new Int32Value(left.ToInt32() % right.ToInt32());

            case TypeCode.Int64:
                if (isUnsigned)
                    return new Int64Value(unchecked((long)(left.ToUInt64() % right.ToUInt64())));
                return new Int64Value(left.ToInt64() % right.ToInt64());

            case TypeCode.Single:
            {
                float leftValue = (isUnsigned ? left.Normalize() : left).ToSingle();
                float rightValue = (isUnsigned ? right.Normalize() : right).ToSingle();
                // A float remainder by zero yields NaN instead of throwing.
                return new SingleValue(leftValue % rightValue);
            }

            case TypeCode.Double:
            {
                double leftValue = (isUnsigned ? left.Normalize() : left).ToDouble();
                double rightValue = (isUnsigned ? right.Normalize() : right).ToDouble();
                return new DoubleValue(leftValue % rightValue);
            }

            default:
                throw new InvalidOperationException();
        }
    }
}
