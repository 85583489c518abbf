// Stand-in for the RFCOMM channel between the phone and a remote device (Mono.Android internals):
// two byte pipes; once either side closes, the app's streams throw Java.IO.IOException and the
// device's input ends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Android.Bluetooth
{
    internal sealed class RfcommLink
    {
        private readonly object sync = new object();
        private readonly Queue<byte> toDevice = new Queue<byte>();
        private readonly Queue<byte> toApp = new Queue<byte>();

        public RfcommLink(BluetoothDevice device)
        {
            Device = device;
            AppInput = new End(this, toApp, null, true);
            AppOutput = new End(this, null, toDevice, true);
            DeviceInput = new End(this, toDevice, null, false);
            DeviceOutput = new End(this, null, toApp, false);
        }

        public BluetoothDevice Device { get; }
        public bool IsClosed { get; private set; }
        public Stream AppInput { get; }
        public Stream AppOutput { get; }
        public Stream DeviceInput { get; }
        public Stream DeviceOutput { get; }

        public void Close()
        {
            lock (sync)
            {
                IsClosed = true;
                Monitor.PulseAll(sync);
            }
        }

        private sealed class End : Stream
        {
            private readonly RfcommLink link;
            private readonly Queue<byte> input;
            private readonly Queue<byte> output;
            private readonly bool appSide;

            public End(RfcommLink link, Queue<byte> input, Queue<byte> output, bool appSide)
            {
                this.link = link;
                this.input = input;
                this.output = output;
                this.appSide = appSide;
            }

            public override bool CanRead => input != null;
            public override bool CanWrite => output != null;
            public override bool CanSeek => false;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

            /// <summary>Blocks until bytes arrive.</summary>
            public override int Read(byte[] buffer, int offset, int count)
            {
                lock (link.sync)
                {
                    while (input.Count == 0 && !link.IsClosed)
                        Monitor.Wait(link.sync);
                    if (input.Count == 0)
                    {
                        if (appSide)
                            throw new Java.IO.IOException("bt socket closed, read return: -1");
                        return 0;
                    }
                    int n = 0;
                    while (n < count && input.Count > 0)
                        buffer[offset + n++] = input.Dequeue();
                    return n;
                }
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                lock (link.sync)
                {
                    if (link.IsClosed)
                    {
                        if (appSide)
                            throw new Java.IO.IOException("Broken pipe");
                        throw new IOException("Broken pipe");
                    }
                    for (int i = 0; i < count; i++)
                        output.Enqueue(buffer[offset + i]);
                    Monitor.PulseAll(link.sync);
                }
            }

            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                    link.Close();
                base.Dispose(disposing);
            }
        }
    }
}
