/*
 * Passes a byte array to native code as an 8-byte header holding a 32-bit length and the 32-bit
 * address of a copy of the bytes. The header address is the key under which the data block and the
 * caller's array are remembered. On the way back the marshaler copies native bytes into that same
 * array. Cleanup frees the data block and the header.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Velbebex.Automotive.OBD.J2534
{
    internal sealed class SafeArrayMarshaler : ICustomMarshaler
    {
        /// <summary>
        /// GetInstance returns this single shared instance regardless of the cookie.
        /// </summary>
        private static SafeArrayMarshaler? _marshaler;

        private readonly Dictionary<IntPtr, IntPtr> _pointers = [];

        /// <summary>
        /// The caller's array is kept so that returned bytes land in it in place.
        /// </summary>
        private readonly Dictionary<IntPtr, byte[]> _data = [];

        public static ICustomMarshaler GetInstance(string? cookie)
        {
            return _marshaler ??= new SafeArrayMarshaler();
        }

        public object? MarshalNativeToManaged(IntPtr pNativeData)
        {
            if (pNativeData == System.IntPtr.Zero) return null;


            var lenContent = new int[2];

            Marshal.Copy(pNativeData, lenContent, 0, lenContent.Length);


            byte[] buffer = _data[pNativeData];


            // The copy length is capped by the buffer size: if native code reports 12 bytes but
            // the array holds 8, only 8 are copied.
            Marshal.Copy(new IntPtr(lenContent[1]), buffer, 0, System.Math.Min(lenContent[0], buffer.Length));
            return buffer;
        }

        public IntPtr MarshalManagedToNative(object managedObj)
        {
            if (managedObj is not byte[] input) return System.IntPtr.Zero;

            var result = System.Runtime.InteropServices.Marshal.AllocHGlobal(input.Length);
            var managedData = new byte[GetNativeDataSize()];
            var structPointer = Marshal.AllocHGlobal(managedData.Length);
            var lenMarshallData = BitConverter.GetBytes(((uint)input.Length));
            var resultMarshalledData = BitConverter.GetBytes((uint)(result.ToInt32()));

            _data.Add(structPointer, input);
            // The input bytes are copied to native memory before the call, so native code sees the
            // current contents.
            Marshal.Copy(input, 0, result, input.Length);
            Array.Copy(lenMarshallData, 0, managedData, 0, lenMarshallData.Length);
            Array.Copy(resultMarshalledData, 0, managedData, lenMarshallData.Length, resultMarshalledData.Length);
            Marshal.Copy(managedData, 0, structPointer, managedData.Length);
            _pointers.Add(structPointer, result);
            return structPointer;
        }

        public void CleanUpNativeData(IntPtr pNativeData)
        {
            // The data block is freed only for headers recorded by this instance, while the header
            // is freed in every case.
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
