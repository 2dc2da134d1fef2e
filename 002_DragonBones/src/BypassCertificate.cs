/*
 * Accepts a certificate only when X509Chain.Build succeeds with the default chain policy. Null or
 * empty data is rejected, and so is any exception thrown while parsing or building.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.Networking;

public class BypassCertificate : CertificateHandler
{
    protected override bool ValidateCertificate(byte[] certificateData)
    {
        if (certificateData == null || certificateData.Length == 0)
        {
            return false;
        }

        try
        {
            var certificate = new X509Certificate2(certificateData);
            using (var chain = new X509Chain())
            {
                return chain.Build(certificate);
            }
        }
        catch (Exception)
        {
            return false;
        }
    }
}
