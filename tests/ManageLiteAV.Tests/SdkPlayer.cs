using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using ManageLiteAV;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ManageLiteAV.Tests
{
    /// <summary>
    /// Records every call made on the interface it stands for: each as a line "name(arg, ...)" and
    /// with its arguments as they came.
    /// </summary>
    public class Recorder : DispatchProxy
    {
        public readonly List<string> Lines = new List<string>();
        public readonly List<object[]> Args = new List<object[]>();

        public static T Create<T>(out Recorder recorder)
        {
            T proxy = DispatchProxy.Create<T, Recorder>();
            recorder = (Recorder)(object)proxy;
            return proxy;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            Lines.Add(targetMethod.Name + "(" + string.Join(", ", args) + ")");
            Args.Add(args);
            return null;
        }
    }

    /// <summary>
    /// Plays the native SDK's part: builds native data that it frees afterwards, and destroys the
    /// shared instances after each test.
    /// </summary>
    public unsafe class SdkPlayer : IDisposable
    {
        private readonly List<IntPtr> allocations = new List<IntPtr>();

        protected sbyte* S(string text)
        {
            IntPtr p = Marshal.StringToHGlobalAnsi(text);
            allocations.Add(p);
            return (sbyte*)p;
        }

        protected T* Alloc<T>(int count = 1) where T : unmanaged
        {
            IntPtr p = Marshal.AllocHGlobal(sizeof(T) * count);
            new Span<byte>((void*)p, sizeof(T) * count).Clear();
            allocations.Add(p);
            return (T*)p;
        }

        protected sbyte* Bytes(params byte[] data)
        {
            byte* p = Alloc<byte>(data.Length);
            data.CopyTo(new Span<byte>(p, data.Length));
            return (sbyte*)p;
        }

        public void Dispose()
        {
            ITRTCCloud.destroyTRTCShareInstance();
            ITXLiteAVLocalRecord.destroyLiteAVLocalRecordInstance();
            foreach (IntPtr p in allocations) Marshal.FreeHGlobal(p);
        }
    }
}
