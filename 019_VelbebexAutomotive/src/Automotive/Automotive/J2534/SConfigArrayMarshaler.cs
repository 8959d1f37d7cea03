/*
 * Passes an SConfig array to native code as an 8-byte header: a 32-bit count, then the 32-bit
 * address of a second block that holds the structs back to back. MarshalManagedToNative allocates
 * both blocks and records them under the header address. MarshalNativeToManaged reads the header
 * and writes the structs back into the array that was passed in. CleanUpNativeData frees both
 * blocks. The lookups work only for headers this instance created.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Velbebex.Automotive.OBD.J2534
{
    internal sealed class SConfigArrayMarshaler : ICustomMarshaler
    {
        /// <summary>
        /// GetInstance returns this one object whatever the cookie, so all calls share the two
        /// dictionaries.
        /// </summary>
        private static SConfigArrayMarshaler? _marshaler;

        private readonly Dictionary<IntPtr, IntPtr> _pointers = [];

        /// <summary>
        /// The original managed array is kept so that native results are copied into it rather than
        /// into a new array.
        /// </summary>
        private readonly Dictionary<IntPtr, SConfig[]> _data = [];

        public static ICustomMarshaler GetInstance(string? cookie)
        {
            return _marshaler ??= new SConfigArrayMarshaler();
        }

        public object? MarshalNativeToManaged(IntPtr pNativeData)
        {
            if (pNativeData == System.IntPtr.Zero) return null;

            var lenContent = new int[2];
            Marshal.Copy(pNativeData, lenContent, 0, lenContent.Length);

            // The indexer throws KeyNotFoundException if the header was not created by
            // MarshalManagedToNative.
            var result = _data[pNativeData];
            for (var index = 0; index < lenContent[0]; index++)
            {
                // Element addresses step by the struct size, for example with a base address A and
                // 8-byte structs, index 2 sits at A + 16.
                var intPtr = new IntPtr(lenContent[1] + index * Marshal.SizeOf<SConfig>());
                result[index] = Marshal.PtrToStructure<SConfig>(intPtr);
            }
            return result;
        }

        public IntPtr MarshalManagedToNative(object managedObj)
        {
            if (managedObj is not SConfig[] input) return System.IntPtr.Zero;

            var result = System.Runtime.InteropServices.Marshal.AllocHGlobal(input.Length * Marshal.SizeOf<SConfig>());

            for (var index = 0; index < input.Length; index++)
            {
                var intPtr = new IntPtr(result.ToInt64() + index * Marshal.SizeOf<SConfig>());
                Marshal.StructureToPtr(input[index], intPtr, false);
            }
            // For three configs the element block is 24 bytes, and the header holds 3 in bytes 0–3
            // and the block address in bytes 4–7.
            var managedData = new byte[GetNativeDataSize()];
            var structPointer = Marshal.AllocHGlobal(managedData.Length);
            var lenMarshallData = BitConverter.GetBytes(((uint)input.Length));
            var resultMarshallData = BitConverter.GetBytes((uint)(result.ToInt32()));

            _data.Add(structPointer, input);

            Array.Copy(lenMarshallData, 0, managedData, 0, lenMarshallData.Length);
            Array.Copy(resultMarshallData, 0, managedData, lenMarshallData.Length, resultMarshallData.Length);
            Marshal.Copy(managedData, 0, structPointer, managedData.Length);

            _pointers.Add(structPointer, result);
            return structPointer;
        }

        public void CleanUpNativeData(IntPtr pNativeData)
        {
            // Headers not recorded here skip the inner free and the dictionary removal, but the
            // header itself is still freed.
            if (_pointers.TryGetValue(pNativeData, out var point))
            {
                Marshal.FreeHGlobal(point);
                _pointers.Remove(pNativeData);
                _data.Remove(pNativeData);
            }
            Marshal.FreeHGlobal(pNativeData);
        }

        public void CleanUpManagedData(object managedObj)
        {
        }

        public int GetNativeDataSize() => 8;
    }
}
