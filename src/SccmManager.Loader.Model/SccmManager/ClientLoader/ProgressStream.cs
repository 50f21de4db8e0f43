/*
 * Wraps a stream for reading only. After each Read it raises ProgressChanged with the inner
 * stream's position as a percent of its length. Seeking, writing and setting the position or
 * length throw NotSupportedException.
 */
using System;
using System.IO;

namespace SccmManager.ClientLoader
{
	/// <summary>
	/// Read-through stream that reports the percentage read
	/// </summary>
	public class ProgressStream : Stream
	{
		private readonly Stream m_stream;

		/// <summary>
		/// Occurs after each read with the percentage read
		/// </summary>
		public event EventHandler<decimal> ProgressChanged;

		public ProgressStream(Stream stream)
		{
			m_stream = stream;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			int read = m_stream.Read(buffer, offset, count);
			// With a Length of 2,000,000 and a Position of 500,000 after the read, 25 is reported.
			// A zero Length gives 100 instead of dividing by zero. The inner stream must support
			// Length and Position.
			ProgressChanged?.Invoke(this, m_stream.Length > 0 ? m_stream.Position * 100m / m_stream.Length : 100m);
			return read;
		}

		public override bool CanRead  => m_stream.CanRead;
		public override bool CanSeek  => false;
		public override bool CanWrite => false;
		public override long Length   => m_stream.Length;

		public override long Position
		{
			get => m_stream.Position;
			set => throw new NotSupportedException();
		}

		public override void Flush() => m_stream.Flush();
		public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
		public override void SetLength(long value) => throw new NotSupportedException();
		public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
	}
}
