/*
 * Holds marker byte constants and small helpers: the write and read helpers hand back the same
 * array unchanged, Swap exchanges two variables, and MoveByte swaps a byte's two nibbles.
 */
using System;

public class AssetBytesUtility {
    // 开始结束符
    public static readonly byte[] BOS = { 0x01, 0, 0xFF, 0xEE };
    public static readonly byte[] EOS = { 0xAB, 0xCD, 0xEF, 0xAF };
    public static readonly int FOLD_INDEX = 64;

    public static byte[] GetWriteBytes(byte[] bytes) {
        return bytes;
    }

    public static bool ReadBytes(byte[] src, ref byte[] dst) {
        dst = src;
        return true;
    }

    public static void Swap<T>(ref T a, ref T b) {
        T temp = a;
        a = b;
        b = temp;
    }

    public static Byte MoveByte(Byte a) {
        // Example: 0x12 gives a high nibble of 0x01 and a shifted low nibble of 0x20, combined to
        // 0x21.
        Byte bh = (Byte)(a >> 4);
        a = (Byte)(a << 4);
        return (Byte)(a | bh);
    }
}
