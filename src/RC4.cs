/*
 * Implements the RC4 stream cipher over UTF-8 bytes, and turns bytes into hex text for MD5.
 */
using System.Text;

public class RC4 {
	public static byte[] Cipher(string key, string data) {
		return Cipher(key, Encoding.UTF8.GetBytes(data));
	}

	// RC4 is its own inverse: ciphering the output again with the same key gives the input.
	public static byte[] Cipher(string key, byte[] data) {
		byte[] k = Encoding.UTF8.GetBytes(key);
		byte[] s = new byte[256];
		for (int i = 0; i < 256; i++) {
			s[i] = (byte)i;
		}
		int j = 0;
		// Key scheduling shuffles the 256-byte state with the key bytes, used again from the start
		// as needed.
		for (int i = 0; i < 256; i++) {
			j = (j + s[i] + k[i % k.Length]) & 255;
			byte t = s[i]; s[i] = s[j]; s[j] = t;
		}
		byte[] result = new byte[data.Length];
		int a = 0, b = 0;
		// Each output byte is the input byte XOR the next keystream byte.
		for (int n = 0; n < data.Length; n++) {
			a = (a + 1) & 255;
			b = (b + s[a]) & 255;
			byte t = s[a]; s[a] = s[b]; s[b] = t;
			result[n] = (byte)(data[n] ^ s[(s[a] + s[b]) & 255]);
		}
		return result;
	}

	public static string GetHexFromBytes(byte[] bytes) {
		StringBuilder sb = new StringBuilder(bytes.Length * 2);
		foreach (byte b in bytes) {
			// Two lower-case digits per byte, e.g. 10 becomes "0a".
			sb.Append(b.ToString("x2"));
		}
		return sb.ToString();
	}
}
