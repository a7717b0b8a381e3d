public class MD5 {
	// The MD5 of the bytes as lower-case hex.
	public static string Hash(byte[] bytes) {
		using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create()) {
			return RC4.GetHexFromBytes(md5.ComputeHash(bytes));
		}
	}
}
