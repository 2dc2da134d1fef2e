/*
 * Checks the login and HTTP layer. A new device registers and logs in, loading player, config,
 * task, red-envelope and lottery data, and a second start finds it again. HttpDriver's 404 and
 * time-out paths are driven against the test server and a silent local listener. Two certificate
 * checks are reached through a subclass and through reflection.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using LitJson;
using UnityEngine;
using Xunit;

public class LoginTests
{
    [Fact]
    public void NewDeviceRegistersAndLogsInThenIsFoundOnTheNextStart()
    {
        GameRun.Start();
        GameServer.User user = GameRun.User;

        Assert.True(PlayerInfo.Instance.isRegister);
        Assert.Equal(user.fullName, PlayerInfo.Instance.fullName);
        Assert.NotEqual("", PlayerInfo.Instance.tokenId);
        Assert.Equal(user.vitality, PlayerInfo.Instance.vitality);
        Assert.Equal("5", PlayerInfo.Instance.gameCfg["interval"].ToString());
        Assert.Equal(user.PropCount(200), PlayerInfo.Instance.GetPropCount(200));
        Assert.True(DataManager.Instance.taskInfoDic.ContainsKey(12015));
        Assert.Equal(user.profitLogId, DataManager.Instance.currentRedEnvelopeInfo.redEnvelopeInfoID);
        Assert.NotEmpty(DataManager.Instance.currentRedEnvelopeInfo.rewardList);
        Assert.NotEmpty(DataManager.Instance.lotteryRewardInfoDic);

        // The second start keeps the device id, logs in without registering, and resolves to the
        // same server user object.
        string device = PlayerInfo.Instance.divceID;
        GameRun.Start(keepDevice: true);
        Assert.False(PlayerInfo.Instance.isRegister);
        Assert.Equal(device, PlayerInfo.Instance.divceID);
        Assert.Same(user, GameRun.User);
    }

    [Fact]
    public void FailedRequestReachesItsFailHandler()
    {
        GameRun.Start();
        int failedCode = 0;
        // A path the server does not have must reach the fail handler with 404.
        HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, GameRun.Server.Url + "/no/such/path/", s => { },
            (code, error, url, data) => failedCode = code, new JsonData(), false);
        Engine.Settle();
        Assert.Equal(404, failedCode);
    }

    [Fact]
    public void TimeOutShowsTheAlertAndItsOkResends()
    {
        GameRun.Start();
        System.Net.Sockets.TcpListener silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        silent.Start();
        // the accepted connections are kept open, so the requests wait until their time-out
        List<System.Net.Sockets.TcpClient> accepted = new List<System.Net.Sockets.TcpClient>();
        // The accept loop runs on a worker thread; stopping the listener in finally makes
        // AcceptTcpClientAsync throw, and the empty catch ends the loop.
        System.Threading.Tasks.Task.Run(async () =>
        {
            try { while (true) { System.Net.Sockets.TcpClient client = await silent.AcceptTcpClientAsync(); lock (accepted) accepted.Add(client); } }
            catch (System.Exception) { }
        });
        try
        {
            // A one-unit time-out makes the silent listener trigger the alert quickly.
            HttpDriver.Instance.timeout = 1;
            string url = "http://127.0.0.1:" + ((System.Net.IPEndPoint)silent.LocalEndpoint).Port + "/user/ping/";
            HttpDriver.Instance.JsonDataRequest(HttpRequestType.Post, url, s => { }, (c, e, u, d) => { }, new JsonData(), false);
            Engine.Settle();
            Assert.NotNull(Engine.Find("AlertPanel"));
            Assert.Contains("网络连接超时", Engine.Tree("AlertPanel"));

            Engine.Click("AlertPanel/Content/ButtonOK");
            Engine.Settle();
            // Two connections prove that the OK button sent the same request again.
            Assert.Equal(2, accepted.Count);
        }
        finally
        {
            silent.Stop();
        }
    }

    [Fact]
    public void BypassCertificateRefusesEmptyAndUnparsableCertificates()
    {
        // Neither an empty array nor three arbitrary bytes parse as a certificate, so both are
        // refused.
        CertificateProbe check = new CertificateProbe();
        Assert.False(check.Check(new byte[0]));
        Assert.False(check.Check(new byte[] { 1, 2, 3 }));
    }

    [Fact]
    public void PinnedKeyCheckAcceptsOnlyTheCertificateThatCarriesThePinnedKey()
    {
        // The pinned-key class, its non-public constructor, ValidateCertificate and PUB_KEY are
        // all reached by reflection.
        Type type = typeof(HttpManager).Assembly.GetType("AcceptAllCertificatesSignedWithASpecificPublicKey");
        object check = Activator.CreateInstance(type, true);
        System.Reflection.MethodInfo validate = type.GetMethod("ValidateCertificate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        string pinned = (string)type.GetField("PUB_KEY", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);

        // A throwaway CA signs a certificate whose subject key is built from PUB_KEY, so the check
        // must accept it for its key alone. The CA's own certificate carries another key and must
        // be refused.
        using (RSA caKey = RSA.Create(2048))
        {
            CertificateRequest caRequest = new CertificateRequest("CN=farm-ca", caKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            caRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            using (X509Certificate2 ca = caRequest.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1)))
            {
                PublicKey key = PublicKey.CreateFromSubjectPublicKeyInfo(Convert.FromBase64String(pinned), out _);
                CertificateRequest request = new CertificateRequest(new X500DistinguishedName("CN=farm"), key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                X509Certificate2 server = request.Create(ca, DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1), new byte[] { 1, 2, 3, 4 });
                Assert.True((bool)validate.Invoke(check, new object[] { server.RawData }));
                Assert.False((bool)validate.Invoke(check, new object[] { ca.RawData }));
            }
        }
    }

    /// <summary>
    /// Exposes the inherited ValidateCertificate so the test can call it on raw bytes.
    /// </summary>
    class CertificateProbe : BypassCertificate
    {
        public bool Check(byte[] data) { return ValidateCertificate(data); }
    }
}
