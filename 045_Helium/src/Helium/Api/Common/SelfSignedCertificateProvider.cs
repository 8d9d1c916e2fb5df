/*
 * Supplies a self-signed TLS certificate stored in the given directory, together with a text file
 * listing the IPv4 addresses it covers. GetOrCreate gathers the machine's non-loopback IPv4
 * addresses from interfaces that are up, and adds the public address when the lookup answers. It
 * reuses the stored certificate only when every current address is already listed. Otherwise it
 * creates a certificate for all current addresses and rewrites both files.
 */
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Helium.Api.Common;

public static class SelfSignedCertificateProvider
{
	private const string CertificateFileName = "streamer-tls.pfx";
	private const string CoveredIpAddressesFileName = "streamer-tls.ips.txt";

	public static async Task<X509Certificate2> GetOrCreate(string certificateDirectory)
	{
		var certificatePath = Path.Combine(certificateDirectory, CertificateFileName);
		var coveredIpAddressesPath = Path.Combine(certificateDirectory, CoveredIpAddressesFileName);

		// Creating the directory first keeps the file writes below from failing on the first run.
		Directory.CreateDirectory(certificateDirectory);

		var availableIpAddresses = NetworkInterface.GetAllNetworkInterfaces()
			.Where(x => x.OperationalStatus == OperationalStatus.Up)
			.SelectMany(x => x.GetIPProperties().UnicastAddresses)
			.Where(x => x.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(x.Address))
			.Select(x => x.Address.ToString())
			.Distinct()
			.OrderBy(x => x)
			.ToList();

		// If the lookup fails, the certificate covers only the local addresses.
		var externalIp = await GetExternalIpAddress();
		if (!string.IsNullOrWhiteSpace(externalIp))
			availableIpAddresses.Add(externalIp);

		availableIpAddresses = availableIpAddresses.Distinct().OrderBy(x => x).ToList();

		var coveredIpAddresses = File.Exists(coveredIpAddressesPath)
			? File.ReadAllLines(coveredIpAddressesPath)
				.Select(x => x.Trim())
				.Where(x => !string.IsNullOrWhiteSpace(x))
				.Distinct()
				.OrderBy(x => x)
				.ToList()
			: new List<string>();

		var missingIpAddresses = availableIpAddresses.Except(coveredIpAddresses).ToList();

		// Deleting the file forces the creation branch below, and File.Delete does nothing when
		// the file is absent.
		if (missingIpAddresses.Any())
			File.Delete(certificatePath);

		if (!File.Exists(certificatePath))
		{
			using var certificate = Create(availableIpAddresses);
			var pfxBytes = certificate.Export(X509ContentType.Pfx);
			File.WriteAllBytes(certificatePath, pfxBytes);
			File.WriteAllLines(coveredIpAddressesPath, availableIpAddresses);
			// The result is built from the exported bytes already in memory rather than by
			// rereading the file.
			return new X509Certificate2(pfxBytes);
		}

		return new X509Certificate2(File.ReadAllBytes(certificatePath));
	}

	private static async Task<string?> GetExternalIpAddress()
	{
		try
		{
			using var client = new HttpClient
			{
				Timeout = TimeSpan.FromSeconds(5)
			};

			var text = (await client.GetStringAsync("http://ip-lookup.example/ip")).Trim();
			// Only text that parses as an IP address is accepted. Any failure, including the
			// five-second timeout, yields null so that startup continues.
			return IPAddress.TryParse(text, out _) ? text : null;
		}
		catch (Exception)
		{
			return null;
		}
	}

	private static X509Certificate2 Create(IEnumerable<string> ipAddresses)
	{
		// Uses a 2048-bit RSA key signed with SHA-256 and PKCS#1 padding.
		using var rsa = RSA.Create(2048);

		var request = new CertificateRequest(
			"CN=" + Environment.MachineName,
			rsa,
			HashAlgorithmName.SHA256,
			RSASignaturePadding.Pkcs1);

		// The alternative names list localhost, the machine name and every address, so clients
		// connecting by any of them find a matching name.
		var sanBuilder = new SubjectAlternativeNameBuilder();
		sanBuilder.AddDnsName("localhost");
		sanBuilder.AddDnsName(Environment.MachineName);

		foreach (var ipAddress in ipAddresses)
			sanBuilder.AddIpAddress(IPAddress.Parse(ipAddress));

		request.CertificateExtensions.Add(sanBuilder.Build(critical: false));
		// The basic constraints mark the certificate as not being a certificate authority.
		request.CertificateExtensions.Add(
			new X509BasicConstraintsExtension(certificateAuthority: false, hasPathLengthConstraint: false, pathLengthConstraint: 0, critical: false));
		request.CertificateExtensions.Add(
			new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, critical: false));
		request.CertificateExtensions.Add(
			new X509EnhancedKeyUsageExtension(
				new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") },
				critical: false));

		// Validity starts one day back, so clients whose clocks run slightly behind still accept
		// it, and lasts ten years.
		return request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(10));
	}
}
