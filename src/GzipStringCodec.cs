/// <summary>
/// Turns a string into Base64 text of its gzip-compressed UTF-8 bytes; Decompress undoes Base64,
/// then gzip, then UTF-8, in that order.
/// </summary>
internal static class GzipStringCodec {
    public static string Compress(string input) {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(input);
        using (System.IO.MemoryStream output = new System.IO.MemoryStream()) {
            using (System.IO.Compression.GZipStream gzip = new System.IO.Compression.GZipStream(output, System.IO.Compression.CompressionMode.Compress)) {
                gzip.Write(bytes, 0, bytes.Length);
                // Closing the gzip stream writes its final block and footer, so reading output
                // before this would give a truncated stream; MemoryStream.ToArray still works
                // after the close.
                gzip.Close();
                byte[] compressed = output.ToArray();
                return System.Convert.ToBase64String(compressed);
            }
        }
    }
    public static string Decompress(string input) {
        byte[] compressed = System.Convert.FromBase64String(input);
        using (System.IO.MemoryStream source = new System.IO.MemoryStream(compressed)) {
            using (System.IO.Compression.GZipStream gzip = new System.IO.Compression.GZipStream(source, System.IO.Compression.CompressionMode.Decompress)) {
                using (System.IO.MemoryStream output = new System.IO.MemoryStream()) {
                    gzip.CopyTo(output);
                    byte[] bytes = output.ToArray();
                    return System.Text.Encoding.UTF8.GetString(bytes);
                }
            }
        }
    }
}
