/*
 * Wraps a parameter exchanged with the native PDU layer as a managed object and converts it in
 * both directions. PduParameter.Create reads the data type of a NativeParameterBlock and picks the
 * matching TypedPduParameter<T0>. That constructor copies id, class and type, then reads the value
 * behind the block's pointer. ToData goes the other way: it fills a new block from the stored
 * metadata and a pointer built by ToNativePointer. Byte-field, uint-array and struct values also
 * carry one extra uint, kept in Size, which is read from the native header and written back to the
 * same header field.
 */
using Velbebex.VehicleCommunications.Iso22900;
using Velbebex.VehicleCommunications.Iso22900.Types;
using QuavoRix;
using System;
using System.Linq;
using System.Runtime.InteropServices;

/// <summary>Represents a PDU parameter.</summary>
internal abstract class PduParameter
{
	/// <summary>Gets the parameter value.</summary>
	public abstract object GetValueObject();

	/// <summary>Sets the parameter value.</summary>
	/// <param name="x">The parameter value.</param>
	public abstract void SetValue(object x);

	/// <summary>Copies the parameter value to native memory.</summary>
	/// <returns>A pointer to the native value.</returns>
	internal abstract IntPtr ToNativePointer();

	/// <summary>Gets the parameter id.</summary>
	/// <returns>The parameter id.</returns>
	public uint GetParameterId() { return id; }
	/// <summary>
	/// The parameter id; it travels in the native block's Count slot in both directions.
	/// </summary>
	private uint id;

	/// <summary>Sets the parameter id.</summary>
	/// <param name="x">The parameter id.</param>
	protected void SetParameterId(uint x) { this.id = x; }

	/// <summary>Gets the parameter class.</summary>
	/// <returns>The parameter class.</returns>
	public PduParameterClass GetParameterClass() { return cls; }
	private PduParameterClass cls;

	/// <summary>Sets the parameter class.</summary>
	/// <param name="x">The parameter class.</param>
	protected void SetParameterClass(PduParameterClass x) { this.cls = x; }

	/// <summary>Gets the parameter data type.</summary>
	/// <returns>The parameter data type.</returns>
	public ParameterDataType GetDataType() { return dataType; }
	private ParameterDataType dataType;

	/// <summary>Sets the parameter data type.</summary>
	/// <param name="x">The parameter data type.</param>
	protected void SetDataType(ParameterDataType x) { this.dataType = x; }

	/// <summary>Creates a PDU parameter from a <see cref="NativeParameterBlock"/>.</summary>
	internal static PduParameter Create(NativeParameterBlock x)
	{
		PduParameter y;
		// Each supported data type maps to exactly one T0, so the constructor's VerifyDataType
		// check passes for every pairing made here; any other value raises ArgumentException
		// showing its number.
		switch (x.DataType())
		{
			case ParameterDataType.PDU_PARAM_TYPE_UINT8: y = new TypedPduParameter<byte>(x); break;
			case ParameterDataType.PDU_PARAM_TYPE_INT8: y = new TypedPduParameter<sbyte>(x); break;
			case ParameterDataType.PDU_PARAM_TYPE_UINT16: y = new TypedPduParameter<ushort>(x); break;
			case ParameterDataType.PDU_PARAM_TYPE_INT16: y = new TypedPduParameter<short>(x); break;
			case ParameterDataType.PDU_PARAM_TYPE_UINT32: y = new TypedPduParameter<uint>(x); break;
			case ParameterDataType.PDU_PARAM_TYPE_INT32: y = new TypedPduParameter<int>(x); break;
			case ParameterDataType.PDU_PARAM_TYPE_BYTEFIELD: y = new TypedPduParameter<byte[]>(x); break;
			// STRUCT always maps to ITimingData[]; which concrete element type fills the array is
			// decided later by the state field of the native header.
			case ParameterDataType.PDU_PARAM_TYPE_STRUCT: y = new TypedPduParameter<ITimingData[]>(x); break;
			case ParameterDataType.PDU_PARAM_TYPE_ARRAY: y = new TypedPduParameter<uint[]>(x); break;
			default:
				throw new ArgumentException($"Unsupported parameter type: {(uint)x.DataType()}");
		}
		return y;
	}

	/// <summary>Creates the native parameter block for this parameter.</summary>
	internal NativeParameterBlock ToData()
	{
		NativeParameterBlock x = new NativeParameterBlock();
		x.SetDataType(GetDataType());
		// The id is written to Count because the constructor reads Count back into the id;
		// changing only one side breaks the round trip.
		x.SetCount(GetParameterId());
		x.SetParameterClass(GetParameterClass());
		// ToNativePointer returns IntPtr.Zero for an unhandled data type, so the block then holds
		// a null pointer.
		x.SetPointer(ToNativePointer());
		return x;
	}
}

/// <summary>A PDU parameter holding a value of a specific type.</summary>
/// <typeparam name="T0">PDU parameter data type.  Converted as needed.</typeparam>
internal sealed class TypedPduParameter<T0>
	: PduParameter
{
	/// <summary>Creates a PDU parameter from a native parameter.</summary>
	/// <param name="x">A PDU parameter.</param>
	internal TypedPduParameter(NativeParameterBlock x)
	{
		SetParameterId
		(
			x.Count()
		);
		SetParameterClass
		(
			x.ParameterClass()
		);
		SetDataType
		(
			x.DataType()
		);
		// The branch is chosen by T0, not by the block; VerifyDataType then rejects a block whose
		// data type does not match T0 with PduApplicationException.
		switch (typeof(T0))
		{
			case Type t0 when t0 == typeof(byte):
				VerifyDataType
				(
					expectedType: ParameterDataType.PDU_PARAM_TYPE_UINT8,
					actualType: x.DataType()
				);
				// Only a single byte is read for 8-bit values.
				byte byte0 = x.Pointer().ToArray<byte>((uint)1)[0];
				PassedValue = (T0)Convert.ChangeType(byte0, typeof(T0), System.Globalization.CultureInfo.InvariantCulture);
				break;
			case Type t0 when t0 == typeof(sbyte):
				VerifyDataType
				(
					expectedType: ParameterDataType.PDU_PARAM_TYPE_INT8,
					actualType: x.DataType()
				);
				sbyte sbyte0 = x.Pointer().ToArray<sbyte>((uint)1)[0];
				PassedValue = (T0)Convert.ChangeType(sbyte0, typeof(T0), System.Globalization.CultureInfo.InvariantCulture);
				break;
			case Type t0 when t0 == typeof(short):
				VerifyDataType
				(
					expectedType: ParameterDataType.PDU_PARAM_TYPE_INT16,
					actualType: x.DataType()
				);
				// Multi-byte values are copied as raw bytes and decoded by BitConverter in the
				// machine's byte order; for example bytes 0x34, 0x12 give 0x1234 on a
				// little-endian host.
				byte[] int16_0 = x.Pointer().ToArray<byte>(sizeof(short));
				short int16_1 = BitConverter.ToInt16(int16_0, 0);
				PassedValue = (T0)Convert.ChangeType(int16_1, typeof(T0), System.Globalization.CultureInfo.InvariantCulture);
				break;
			case Type t0 when t0 == typeof(ushort):
				VerifyDataType
				(
					expectedType: ParameterDataType.PDU_PARAM_TYPE_UINT16,
					actualType: x.DataType()
				);
				byte[] int16_2 = x.Pointer().ToArray<byte>(sizeof(ushort));
				ushort uint16 = BitConverter.ToUInt16(int16_2, 0);
				PassedValue = (T0)Convert.ChangeType(uint16, typeof(T0), System.Globalization.CultureInfo.InvariantCulture);
				break;
			case Type t0 when t0 == typeof(int):
				VerifyDataType
				(
					expectedType: ParameterDataType.PDU_PARAM_TYPE_INT32,
					actualType: x.DataType()
				);
				byte[] int32_0 = x.Pointer().ToArray<byte>(sizeof(int));
				int int32 = BitConverter.ToInt32(int32_0, 0);
				PassedValue = (T0)Convert.ChangeType(int32, typeof(T0), System.Globalization.CultureInfo.InvariantCulture);
				break;
			case Type t0 when t0 == typeof(uint):
				VerifyDataType
				(
					expectedType: ParameterDataType.PDU_PARAM_TYPE_UINT32,
					actualType: x.DataType()
				);
				byte[] int32_1 = x.Pointer().ToArray<byte>(sizeof(uint));
				uint uint32 = BitConverter.ToUInt32(int32_1, 0);
				PassedValue = (T0)Convert.ChangeType(uint32, typeof(T0), System.Globalization.CultureInfo.InvariantCulture);
				break;
			case Type t0 when t0 == typeof(byte[]):
				VerifyDataType
				(
					expectedType: ParameterDataType.PDU_PARAM_TYPE_BYTEFIELD,
					actualType: x.DataType()
				);

				// A byte field points at a HandleRecord header whose pointer and count locate the
				// data, so a count of 3 copies 3 bytes; its status value goes into Size so
				// ToNativePointer can write it back.
				HandleRecord d0 = x.Pointer().ToStruct<HandleRecord>();
				byte[] bytefield = d0.GetPointer().ToArray<byte>(d0.GetCount());
				// Arrays are not IConvertible, so Convert.ChangeType hands the array back
				// unchanged when T0 is exactly its type, as it is in this branch.
				PassedValue = (T0)Convert.ChangeType(bytefield, typeof(T0), System.Globalization.CultureInfo.InvariantCulture);
				SetSize(d0.GetStatus());
				break;
			case Type t0 when t0 == typeof(uint[]):
				VerifyDataType
				(
					expectedType: ParameterDataType.PDU_PARAM_TYPE_ARRAY,
					actualType: x.DataType()
				);
				// A uint array uses a TimingParameters header: the handle points at the elements,
				// the interval is the element count, and the timeout is kept in Size.
				TimingParameters array = x.Pointer().ToStruct<TimingParameters>();
				uint[] uint32_0 = array.GetHandle().ToArray<uint>(array.GetInterval());
				PassedValue = (T0)Convert.ChangeType(uint32_0, typeof(T0), System.Globalization.CultureInfo.InvariantCulture);
				SetSize(array.GetTimeout());
				break;
			case Type t0 when t0 == typeof(ITimingData[]):
			{
				VerifyDataType
				(
					expectedType: ParameterDataType.PDU_PARAM_TYPE_STRUCT,
					actualType: x.DataType()
				);

				// A ReceiveSlot header: its state selects the struct type the elements are read
				// as, its count gives the number of elements, and its index is kept in Size.
				ReceiveSlot s = x.Pointer().ToStruct<ReceiveSlot>();
				// A state other than the three known ones yields an empty array rather than an
				// error.
				ITimingData[] structs =  s.GetState() switch
				{
					ReceiveState.ACCESS_TIMING_PARAMS => s.GetBufferPointer().ToArray<StructFieldAccessTiming>(s.GetCount()).Cast<ITimingData>().ToArray(),
					ReceiveState.SESSION_TIMING_PARAMS => s.GetBufferPointer().ToArray<StructFieldSessionTiming>(s.GetCount()).Cast<ITimingData>().ToArray(),
					ReceiveState.TLS_VEC_CIPHER => s.GetBufferPointer().ToArray<StructFieldTlsVersionAndCipher>(s.GetCount()).Cast<ITimingData>().ToArray(),
					_ => Array.Empty<ITimingData>(),
				};
				PassedValue = (T0)Convert.ChangeType(structs, typeof(T0), System.Globalization.CultureInfo.InvariantCulture);
				SetSize(s.GetIndex());
				break;
			}
			default:
				// Reached only when T0 is outside the supported set, which can happen only when
				// the class is constructed directly with another type.
				throw new InvalidOperationException($"Unable to convert parameter value data type to {typeof(T0).FullName}.");
		}
	}

	/// <summary>Gets the parameter value.</summary>
	/// <returns>The parameter value.</returns>
	public T0 GetTypedValue() { return PassedValue; }

	/// <summary>Sets the parameter value.</summary>
	/// <param name="x">The parameter value.</param>
	private void SetPassedValue(T0 x) { PassedValue = x; }
	/// <summary>
	/// The managed value, set by the constructor or by SetValue and read back by ToNativePointer.
	/// </summary>
	private T0 PassedValue;

	private uint GetSize() { return Size; }
	private void SetSize(uint x) { Size = x; }
	/// <summary>
	/// Extra header value for byte-field, uint-array and struct parameters; it stays 0 for scalar
	/// types.
	/// </summary>
	private uint Size;

	/// <summary>Gets the parameter value.</summary>
	public override object GetValueObject() { return GetTypedValue(); }

	/// <summary>Sets the parameter value.</summary>
	public override void SetValue(object x)
	{
		// x must be non-null because its runtime type is inspected, and that type must be
		// assignable to T0.
		if (typeof(T0).IsAssignableFrom(x.GetType()) == false)
			throw new InvalidCastException($"Cannot assign an {x.GetType().FullName} to a {typeof(T0).FullName}.");
		SetPassedValue((T0)Convert.ChangeType(x, typeof(T0), System.Globalization.CultureInfo.InvariantCulture));
	}

	/// <summary>Copies the parameter value to native memory.</summary>
	/// <returns>A pointer to the native value.</returns>
	internal override IntPtr ToNativePointer()
	{
		TimingParameters s = default;
		Type t = default;
		HandleRecord d = default;
		ReceiveSlot d2 = default;
		StructFieldAccessTiming[] access;
		StructFieldSessionTiming[] session;
		StructFieldTlsVersionAndCipher[] cipher;
		IntPtr v;
		// Switches on the stored data type rather than T0; each scalar is converted to its exact
		// native width before ToPtr places it in native memory.
		switch (GetDataType())
		{
			case ParameterDataType.PDU_PARAM_TYPE_UINT8: v = ((byte)Convert.ChangeType(GetTypedValue(), typeof(byte), System.Globalization.CultureInfo.InvariantCulture)).ToPtr(); break;
			case ParameterDataType.PDU_PARAM_TYPE_INT8: v = ((sbyte)Convert.ChangeType(GetTypedValue(), typeof(sbyte), System.Globalization.CultureInfo.InvariantCulture)).ToPtr(); break;
			case ParameterDataType.PDU_PARAM_TYPE_UINT16: v = ((ushort)Convert.ChangeType(GetTypedValue(), typeof(ushort), System.Globalization.CultureInfo.InvariantCulture)).ToPtr(); break;
			case ParameterDataType.PDU_PARAM_TYPE_INT16: v = ((short)Convert.ChangeType(GetTypedValue(), typeof(short), System.Globalization.CultureInfo.InvariantCulture)).ToPtr(); break;
			case ParameterDataType.PDU_PARAM_TYPE_UINT32: v = ((uint)Convert.ChangeType(GetTypedValue(), typeof(uint), System.Globalization.CultureInfo.InvariantCulture)).ToPtr(); break;
			case ParameterDataType.PDU_PARAM_TYPE_INT32: v = ((int)Convert.ChangeType(GetTypedValue(), typeof(int), System.Globalization.CultureInfo.InvariantCulture)).ToPtr(); break;
			case ParameterDataType.PDU_PARAM_TYPE_ARRAY:
				{
					// The header fields mirror the constructor: Interval gets the element count,
					// Timeout gets Size, and Handle points at the elements.
					uint[] array = (uint[])Convert.ChangeType(GetTypedValue(), typeof(uint[]), System.Globalization.CultureInfo.InvariantCulture);
					s = default;
					s.SetInterval((uint)array.Length);
					s.SetTimeout(GetSize());
					s.SetHandle(array.ToPtr(0));
					v = s.ToPtr();
					break;
				}
			case ParameterDataType.PDU_PARAM_TYPE_STRUCT:
				{
					ITimingData[] list = ((ITimingData[])Convert.ChangeType(GetTypedValue(), typeof(ITimingData[]), System.Globalization.CultureInfo.InvariantCulture)).ToArray();
					d2 = default;
					d2.SetCount((uint)list.Length);
					d2.SetIndex(GetSize());
					// The element type is taken from the first element, so an empty list makes
					// First throw InvalidOperationException. Every element must share that type,
					// or Cast throws InvalidCastException.
					t = list.First().GetType();
					// If the first element is none of the three known types, the state and buffer
					// pointer stay at their default values.
					switch (t)
					{
						case Type when t == typeof(StructFieldAccessTiming):
							access = list.Cast<StructFieldAccessTiming>().ToArray();
							d2.SetState(ReceiveState.ACCESS_TIMING_PARAMS);
							d2.SetBufferPointer(access.ToPtr((int)GetSize()));
							break;
						case Type when t == typeof(StructFieldSessionTiming):
							session = list.Cast<StructFieldSessionTiming>().ToArray();
							d2.SetState(ReceiveState.SESSION_TIMING_PARAMS);
							d2.SetBufferPointer(session.ToPtr((int)GetSize()));
							break;
						case Type when t == typeof(StructFieldTlsVersionAndCipher):
							cipher = list.Cast<StructFieldTlsVersionAndCipher>().ToArray();
							d2.SetState(ReceiveState.TLS_VEC_CIPHER);
							d2.SetBufferPointer(cipher.ToPtr((int)GetSize()));
							break;
					}
					v = d2.ToPtr();
					break;
				}
			case ParameterDataType.PDU_PARAM_TYPE_BYTEFIELD:
				{
					byte[] p = (byte[])Convert.ChangeType(GetTypedValue(), typeof(byte[]), System.Globalization.CultureInfo.InvariantCulture);
					d = default;
					// The header mirrors the constructor: Count gets the byte length and Status
					// gets Size, so the status value read earlier is returned unchanged.
					d.SetCount((uint)p.Length);
					d.SetStatus(GetSize());
					d.SetPointer(p.ToPtr(0));
					v = d.ToPtr();
					break;
				}
			default:
				// An unhandled data type yields IntPtr.Zero instead of throwing.
				return IntPtr.Zero;
		};
		return v;
	}

	/// <summary>
	/// Throws PduApplicationException naming both types when the block's data type differs from the
	/// one the branch for T0 expects.
	/// </summary>
	private static void VerifyDataType(ParameterDataType expectedType, ParameterDataType actualType)
	{
		if (actualType != expectedType)
			throw new PduApplicationException($"The value data type must be {expectedType} instead of {actualType}.");
	}
}
