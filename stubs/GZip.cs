// Stand-in for the game's compression library (Noemax.GZip): deflate streams, handed on to
// System.IO.Compression.
using System.IO;
using System.IO.Compression;

namespace Noemax.GZip
{
    public class DeflateInputStream : Stream
    {
        private readonly DeflateStream inner;

        public DeflateInputStream(Stream _stream)
        {
            inner = new DeflateStream(_stream, CompressionMode.Decompress, true);
        }

        public override int Read(byte[] buffer, int offset, int count) => inner.Read(buffer, offset, count);
        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => throw new System.NotSupportedException();
        public override long Position { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new System.NotSupportedException();
        public override void SetLength(long value) => throw new System.NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new System.NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public class DeflateOutputStream : Stream
    {
        private readonly Stream target;
        private readonly CompressionLevel level;
        private DeflateStream inner;

        public DeflateOutputStream(Stream _stream, int _level)
        {
            target = _stream;
            level = _level <= 0 ? CompressionLevel.NoCompression : _level < 6 ? CompressionLevel.Fastest : CompressionLevel.Optimal;
            inner = new DeflateStream(target, level, true);
        }

        /// <summary>
        /// Ends the compressed data written so far into the target, and begins a new one.
        /// </summary>
        public void Restart()
        {
            inner.Dispose();
            inner = new DeflateStream(target, level, true);
        }

        public override void Write(byte[] buffer, int offset, int count) => inner.Write(buffer, offset, count);
        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new System.NotSupportedException();
        public override long Position { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
        public override void Flush() => inner.Flush();
        public override int Read(byte[] buffer, int offset, int count) => throw new System.NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new System.NotSupportedException();
        public override void SetLength(long value) => throw new System.NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
