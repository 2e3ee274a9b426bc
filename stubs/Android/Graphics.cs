// Stand-in for the Android platform's Android.Graphics: only what src/ calls. A Bitmap keeps the
// bytes it was decoded from; no pixels are decoded.
using System;

namespace Android.Graphics
{
public class Bitmap
{
	public byte[] Data { get; }

	internal Bitmap(byte[] data)
	{
		Data = data;
	}
}

public static class BitmapFactory
{
	public static Bitmap DecodeByteArray(byte[] data, int offset, int length, object opts)
	{
		return new Bitmap(data.AsSpan(offset, length).ToArray());
	}
}
}
