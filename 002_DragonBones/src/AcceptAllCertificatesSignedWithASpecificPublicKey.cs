using System;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.Networking;

class AcceptAllCertificatesSignedWithASpecificPublicKey : CertificateHandler
{
    // Encoded RSAPublicKey
    private static string PUB_KEY = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAir8EkBNaOmV+3ia8RGqKwtn9yMQu5FZXYtuZfIldV/QyeoM+2w7kyoWDl/kbjZVO1xd1Pnyf55GOyDMc70dxgp3tyd1pQogRB0WdvnAK9O+AQntS4JYFB7fo8C5UGqhkjw9DNYwXKWTR5/SMLykWlnXTYGqWDZ59ZE/xVSs6jH/hlbd4Rbb2c/1sM+1q9V1nxKSR6YJFaRTnk1ZAFYmyqDjwtr25gUr3/NFsg2AYWiS04ItnffegwO57APepFs8tMV/ZP+za6KYAsUcVJ+NItM1askvqvM9VQX2h5LyDLZRHbkYrm8/3FvoSKDSZbuH3Morang4CT/CFQ1FYTXshfwIDAQAB";

    /// <summary>
    /// A certificate is accepted only if its public key, as base64 SubjectPublicKeyInfo, equals
    /// PUB_KEY. Nothing else about the certificate is checked here.
    /// </summary>
    protected override bool ValidateCertificate(byte[] certificateData)
    {
        // A null or unparsable certificate throws here, because nothing catches the exception.
        var certificate = new X509Certificate2(certificateData);
        var pk = Convert.ToBase64String(certificate.PublicKey.ExportSubjectPublicKeyInfo());

        if (pk.Equals(PUB_KEY))
        {
            return true;
        }

        return false;
    }
}
