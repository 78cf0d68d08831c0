// Stands in for the TallComponents PDF library (digital signatures), handing on to iTextSharp.LGPLv2.Core and its BouncyCastle.
using System.Collections.Generic;
using System.IO;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;

namespace TallComponents.PDF.DigitalSignatures
{
	/// <summary>The private key and certificate chain of the first key entry in a PKCS#12 file.</summary>
	public class PKCS12Store
	{
		internal ICipherParameters Key;
		internal X509Certificate[] Chain;

		public PKCS12Store(Stream stream, string password)
		{
			Pkcs12Store store = new Pkcs12StoreBuilder().Build();
			store.Load(stream, (password ?? "").ToCharArray());
			foreach (string alias in store.Aliases)
			{
				if (!store.IsKeyEntry(alias)) continue;
				Key = store.GetKey(alias).Key;
				List<X509Certificate> chain = new List<X509Certificate>();
				foreach (X509CertificateEntry e in store.GetCertificateChain(alias)) chain.Add(e.Certificate);
				Chain = chain.ToArray();
				return;
			}
			throw new IOException("No private key in the key store.");
		}
	}

	public abstract class SignatureHandler
	{
		internal PKCS12Store Store;
	}

	public class PPKLiteSignatureHandler : SignatureHandler
	{
		public PPKLiteSignatureHandler(PKCS12Store store) { Store = store; }
	}
}
