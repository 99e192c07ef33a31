/*
 * Checks the SDK Crypto helpers. The crypt-style hash over a list of items keeps its value when
 * items are reordered and can be re-checked by passing the full hash as the salt. RC4 encrypts
 * strings to upper-case hex and encrypts byte arrays in place, and MD5 gives lower-case hex.
 */
using System.Collections;
using System.Text;
using RenleRia;
using Xunit;

public class SdkCryptoTests
{
	[Fact]
	public void request_signature_ignores_item_order_and_reuses_the_salt_of_a_full_hash()
	{
		string salt = Crypto.generate_crypt_salt();
		string hash = Crypto.gc_hash_crypt(salt, new[] { "score", "0cc175b9c0f1b6a831c399e269772661", "1234" });

		// The hash is 13 characters and begins with the salt's first two.
		Assert.Equal(13, hash.Length);
		Assert.StartsWith(salt.Substring(0, 2), hash);
		Assert.Equal(hash, Crypto.gc_hash_crypt(salt, new[] { "1234", "score", "0cc175b9c0f1b6a831c399e269772661" }));
		// The reply check: the server's full key used as the salt gives the key again.
		Assert.Equal(hash, Crypto.gc_hash_crypt(hash, new[] { "1234", "0cc175b9c0f1b6a831c399e269772661", "score" }));
		// Dropping an item changes the hash even with the same salt.
		Assert.NotEqual(hash, Crypto.gc_hash_crypt(hash, new[] { "score", "1234" }));
	}

	[Fact]
	public void rc4_round_trips_through_upper_case_hex_and_md5_is_lower_case_hex()
	{
		string encrypted = Crypto.gc_rc4_encrypt("Key", "Plaintext");
		// Nine plaintext bytes give 18 upper-case hex digits.
		Assert.Equal("BBF316E8D940AF0AD3", encrypted);
		Assert.Equal("Plaintext", Crypto.gc_rc4_decrypt("Key", encrypted));

		byte[] data = Encoding.UTF8.GetBytes("{\"a\":1}");
		// The byte versions change the array in place and report success with true.
		Assert.True(Crypto.gc_rc4_byte_encrypt(data, "Key"));
		Assert.NotEqual("{\"a\":1}", Encoding.UTF8.GetString(data));
		Assert.True(Crypto.gc_rc4_byte_decrypt(data, "Key"));
		Assert.Equal("{\"a\":1}", Encoding.UTF8.GetString(data));

		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Crypto.gc_md5("abc"));
	}
}
