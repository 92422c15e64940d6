using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.IO;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

using QuaneRia.Utils;

namespace QuaneRia.Utils
{
	/// <summary> 
	/// Encapsulation for common security
	/// actions such as encryption, decryption,
	/// signing etc.
	/// </summary>
	internal class SecurityManager
	{
		/// <summary>
		/// These names are resolved through the BouncyCastle SignerUtilities, CipherUtilities and
		/// DigestUtilities; both peers must use the same names for their data to match.
		/// </summary>
		private static readonly String signatureAlgorithm = "SHA1WithRSA";
		private static readonly String digestAlgorithm = "SHA1";
		private static readonly String symmetricCipher = "AES/ECB/PKCS7Padding";
		private static readonly String asymmetricCipher = "RSA/ECB/PKCS1Padding";
		/// <summary>
		/// Key size in bits: 128 bits gives a 16 byte key, which GenSK writes as 32 hex characters.
		/// </summary>
		private static readonly int symmetricKeySize = 128;
        private static readonly char[] HexChars = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

		public static string GenSK()
		{
			return HexEncode(GenerateRandomSymmetricKey());
		}

		public static byte[] GenerateRandomSymmetricKey()
		{
			CipherKeyGenerator cipherKeyGenerator = new CipherKeyGenerator();
			cipherKeyGenerator.Init(new KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), symmetricKeySize));
			byte[] randomSymmetricKey = cipherKeyGenerator.GenerateKey();
			return randomSymmetricKey;
		}

		/// <summary>
		/// Generate a signature
		/// </summary>
		/// <param name="data">The data to generate a signature for</param>
		/// <param name="asymmKey">The asymmetric key that will be 
		/// used to generate the signature</param>
		/// <returns>The generated signatures</returns>
		public static byte[] GenSign(byte[] data, AsymmetricKeyParameter asymmKey)
		{
			// A new signer is created on every call, so calls share no signer state.
			ISigner engine = Org.BouncyCastle.Security.SignerUtilities.GetSigner(signatureAlgorithm);
			engine.Init(true, asymmKey);
			engine.BlockUpdate(data, 0, data.Length);
			byte[] signature = engine.GenerateSignature();
			return signature;
		}

		/// <summary>
		/// Verify the signature on the data
		/// </summary>
		/// <param name="data">The data to check for, including altered data</param>
		/// <param name="sign">The signature to check against</param>
		/// <param name="asymmKey">The asymmetric key that will be used to generate the signature</param>
		/// <returns>True if the signatures match, else false</returns>
		public static bool ChkSign(byte[] data, byte[] sign, AsymmetricKeyParameter asymmKey)
		{
			ISigner engine = Org.BouncyCastle.Security.SignerUtilities.GetSigner(signatureAlgorithm);
			// false sets the signer to verify; asymmKey must be the public half of the signing key
			// pair.
			engine.Init(false, asymmKey);
			engine.BlockUpdate(data, 0, data.Length);
			return engine.VerifySignature(sign);
		}


		/// <summary>
		/// Get the public key from the network format
		/// </summary>
		/// <param name="hexPublicKey">The public key in hex</param>
        /// <returns>The public key</returns>
        public static AsymmetricKeyParameter GetPublicKey(String hexPublicKey)
		{
			return GetPublicKey(HexDecode(hexPublicKey));
		}

		/// <summary>
		/// Gets the public key from a wrapped binary form
		/// </summary>
		/// <param name="keyData"></param>
		/// <returns></returns>
		public static AsymmetricKeyParameter GetPublicKey(byte[] keyData)
		{
			// PublicKeyFactory expects a DER encoded SubjectPublicKeyInfo structure.
			return Org.BouncyCastle.Security.PublicKeyFactory.CreateKey(keyData);
		}

		public static AsymmetricKeyParameter GetPrivateKey(string hexPrivateKey)
		{
			return GetPrivateKey(HexDecode(hexPrivateKey));
		}

		public static AsymmetricKeyParameter GetPrivateKey(byte[] privateKey)
		{
			// PrivateKeyFactory expects a DER encoded PrivateKeyInfo structure.
			return Org.BouncyCastle.Security.PrivateKeyFactory.CreateKey(privateKey);
		}

		public static KeyParameter GetSKey(string hexSKey)
		{
			return GetSKey(HexDecode(hexSKey));
		}

        public static KeyParameter GetSKey(byte[] keyData)
        {
            // The key length is not checked here; a length the cipher does not accept fails when
            // the cipher is initialised.
            return new KeyParameter(keyData);
        }
		/// <summary>
		/// Encrypt data with the given key encrypting key
		/// </summary>
		/// <param name="data"></param>
		/// <param name="symmKey"></param>
		/// <returns></returns>
		public static byte[] EncryptSK(byte[] data, KeyParameter symmKey)
		{
			IBufferedCipher cipher = CreateSymmCipher(symmKey.GetKey(), true);
			MemoryStream outMs = new MemoryStream();
			// The null read cipher makes this a write only stream. Close writes the padded final
			// block, so outMs is read only after Close; e.g. 20 bytes of data become 32.
			CipherStream outCipherStream = new CipherStream(outMs, null, cipher);

			outCipherStream.Write(data, 0, data.Length);
			outCipherStream.Flush();
			outCipherStream.Close();

			byte[] encData = outMs.ToArray();

			return encData;
		}

		/// <summary>
		/// Decrypts encrypted data with the given key encrypting key
		/// </summary>
		/// <param name="encData"></param>
		/// <param name="symmKey"></param>
		/// <returns></returns>
		public static byte[] DecryptSK(byte[] encData, KeyParameter symmKey)
		{
			IBufferedCipher cipher = CreateSymmCipher(symmKey.GetKey(), false);
			MemoryStream outMs = new MemoryStream();
			// Close runs the final block, which strips the padding; invalid padding makes it
			// throw.
			CipherStream outCipherStream = new CipherStream(outMs, null, cipher);

			outCipherStream.Write(encData, 0, encData.Length);
			outCipherStream.Flush();
			outCipherStream.Close();

			byte[] plainData = outMs.ToArray();

			return plainData;
		}

		/// <summary>
		/// Encrypt data using an assymetrical public key
		/// </summary>
		/// <param name="plainData"></param>
		/// <param name="pubKey"></param>
		/// <returns></returns>
		public static byte[] EncryptASK(byte[] plainData, AsymmetricKeyParameter pubKey)
		{
			IBufferedCipher cipher = Org.BouncyCastle.Security.CipherUtilities.GetCipher(asymmetricCipher);
			cipher.Init(true, pubKey);
			// RSA takes a limited input per block, so the data is split into GetBlockSize() chunks
			// that are encrypted separately. E.g. a 2048-bit key with PKCS#1 padding takes 245
			// byte blocks, so 500 bytes give 3 blocks and 768 bytes of output.
			int blockSize = cipher.GetBlockSize();

			int resSize = plainData.Length;
			int resPos = 0;
            // Empty input gives zero blocks and an empty result.
            int numOfBlocks = (int)Math.Ceiling((double)plainData.Length / blockSize);

			using (MemoryStream outMs = new MemoryStream())
			{
				for (int blockIndex = 0; blockIndex < numOfBlocks; blockIndex++)
				{
					int nextBlockSize = Math.Min(resSize, blockSize);

					byte[] nextResBlock = new byte[nextBlockSize];
					Array.Copy(plainData, resPos, nextResBlock, 0, nextBlockSize);

					cipher.ProcessBytes(nextResBlock);
					// DoFinal resets the cipher, so the same instance serves the next block.
					byte[] encData = cipher.DoFinal();
				
					outMs.Write(encData, 0, encData.Length);

					resSize -= nextBlockSize;
					resPos += nextBlockSize;
				}

				return outMs.ToArray();
			}
		}

		/// <summary>
		/// Decrypt encrypted data using an assymetric key
		/// </summary>
		/// <param name="encData"></param>
		/// <param name="privKey"></param>
		/// <returns></returns>
		public static byte[] DecryptASK(byte[] encData, AsymmetricKeyParameter privKey)
		{
			IBufferedCipher cipher = Org.BouncyCastle.Security.CipherUtilities.GetCipher(asymmetricCipher);
			cipher.Init(false, privKey);
			// In decrypt mode the block size is the full modulus length, e.g. 256 bytes for a
			// 2048-bit key, matching the blocks written by EncryptASK.
			int blockSize = cipher.GetBlockSize();

			int resSize = encData.Length;
			int resPos = 0;
            int numOfBlocks = (int)Math.Ceiling((double)encData.Length / blockSize);

			using (MemoryStream outMs = new MemoryStream())
			{
				for (int blockIndex = 0; blockIndex < numOfBlocks; blockIndex++)
				{
					int nextBlockSize = Math.Min(resSize, blockSize);

					byte[] nextResBlock = new byte[nextBlockSize];
					Array.Copy(encData, resPos, nextResBlock, 0, nextBlockSize);

					cipher.ProcessBytes(nextResBlock);
					byte[] plainData = cipher.DoFinal();

					outMs.Write(plainData, 0, plainData.Length);

					resSize -= nextBlockSize;
					resPos += nextBlockSize;
				}
				return outMs.ToArray();
			}
		}

		/// <summary>
		/// Creates a symmetric cipher
		/// </summary>
		/// <param name="symmKey"></param>
		/// <param name="encrypt"></param>
		/// <returns></returns>
		public static IBufferedCipher CreateSymmCipher(byte[] symmKey, bool encrypt)
		{
			IBufferedCipher cipher = Org.BouncyCastle.Security.CipherUtilities.GetCipher(symmetricCipher);
			cipher.Init(encrypt, LoadSymmetricKey(symmKey));
			return cipher;
		}

        public static KeyParameter LoadSymmetricKey(byte[] keyData)
        {
            return new KeyParameter(keyData);
        }

		/// <summary>
		/// Encode the byte data to upper case hex string.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static String HexEncode(byte[] value)
		{
			StringBuilder strBuf = new StringBuilder(value.Length * 2);

			foreach (byte b in value)
			{
				// High nibble first, e.g. 0x3C becomes '3' then 'C'.
				byte v = (byte)((b & 0xf0) >> 4);
				strBuf.Append(HexChars[v]);
				v = (byte)(b & 0x0f);
				strBuf.Append(HexChars[v]);
			}

			return strBuf.ToString();
		}

		/// <summary>
		/// Decode the hex string value into a byte array
		/// </summary>
		/// <param name="value">The input string</param>
		/// <returns>The byte array representation</returns>
		public static byte[] HexDecode(String value)
		{
			// Expects upper case hex digits; an odd trailing character is ignored. E.g. "3C" gives
			// 3 * 16 + 12 = 60.
			byte[] buf = new byte[value.Length / 2];

			for (int i = 0; i < (buf.Length); ++i)
			{
				int index = 2 * i;
				char ch = value[index];
				byte v;
				if (ch >= '0' && ch <= '9')
				{
					v = (byte)(ch - '0');
				}
				else
				{
					v = (byte)(ch - 'A' + 10);
				}
				ch = value[index + 1];
				byte v2;
				if (ch >= '0' && ch <= '9')
				{
					v2 = (byte)(ch - '0');
				}
				else
				{
					v2 = (byte)(ch - 'A' + 10);
				}
				buf[i] = (byte)((v << 0x4) | (v2));
			}

			return buf;
		}
		public static string GetDigestInHexString(String data)
		{
			// Hashed as UTF-8 bytes, so the same text gives the same digest on every peer.
			byte[] buf = System.Text.Encoding.UTF8.GetBytes(data);
			return GetDigestInHexString(buf);
		}

		public static string GetDigestInHexString(byte[] data)
		{
			byte[] digest = GetDigest(data);
			return HexEncode(digest);
		}

		public static byte[] GetDigest(byte[] data)
		{
			IDigest digestEngine = Org.BouncyCastle.Security.DigestUtilities.GetDigest(digestAlgorithm);
			// The buffer is sized by the engine, e.g. 20 bytes for SHA1, which HexEncode turns
			// into 40 characters.
			byte[] digest = new byte[digestEngine.GetDigestSize()];
			digestEngine.BlockUpdate(data, 0, data.Length);
			digestEngine.DoFinal(digest, 0);
			return digest;
		}
	}
}
