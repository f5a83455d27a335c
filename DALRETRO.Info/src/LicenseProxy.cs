/*
 * A WCF client for a license web service. ILicense and the result classes form the SOAP contract,
 * and LicenseServiceProxy implements it on ClientBase by forwarding each call to its channel.
 * GetLicenseServiceProxy builds the endpoint, picks transport security from the URL scheme, tries
 * to open the connection and returns the client whether or not opening worked. The two DemoLicense
 * methods pack the user's data into a fixed-layout binary block, encode it as line-broken Base64
 * and send it through the matching Ex operation.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text;
using DALRETRO.Info.Utils;

namespace DALRETRO.Info;

[ServiceContract(Namespace = "http://schemas.vendor.example/Services/2015/")]
public interface ILicense
{
    [OperationContract]
    bool Ping(string username);
    [OperationContract]
    CommonResult DemoLicenseEx(string data, byte[] hardware);
    [OperationContract]
    LicenseResult DemoLicenseEx2(string data, byte[] hardware);
    [OperationContract]
    CommonResult DemoLicense(int progId, string name, string email, string phone, byte[] hardware);
    [OperationContract]
    LicenseResult DemoLicense2(int progId, string name, string email, string phone, byte[] hardware);
    [OperationContract]
    LicenseResult HaspLicense(int progId, uint haspId, byte[] hardware);
    [OperationContract]
    LicenseResult ComputerLicense(int progId, uint number, byte[] hardware);
    [OperationContract]
    LicenseResult RefreshLicense(int progId, uint workplace, byte[] hardware);
    [OperationContract]
    TokenResult RequestToken(int progId, uint workplace, byte[] hardware);
}

/// <summary>
/// Every result carries State and ErrorMessage; the derived types add the license bytes or a token.
/// </summary>
[DataContract(Namespace = "http://schemas.vendor.example/Services/2015/")]
public class CommonResult
{
    [DataMember]
    public int State { get; set; }
    [DataMember]
    public string ErrorMessage { get; set; }
}

[DataContract(Namespace = "http://schemas.vendor.example/Services/2015/")]
public class LicenseResult : CommonResult
{
    [DataMember]
    public byte[] License { get; set; }
}

[DataContract(Namespace = "http://schemas.vendor.example/Services/2015/")]
public class TokenResult : CommonResult
{
    [DataMember]
    public Guid Token { get; set; }
}

internal class LicenseServiceProxy : ClientBase<ILicense>, ILicense
{
    #region Поля

    /// <summary>
    /// Sequential layout with one-byte packing, so the block is 4 bytes of ProgId followed by three
    /// 200-byte fields: 604 bytes in total, with no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    protected struct Account
    {
        public int ProgId;
        // Имя пользователя
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100 * 2)]
        public byte[] Name;
        // Электронный адрес пользователя
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100 * 2)]
        public byte[] Email;
        // Телефонный номер пользователя
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100 * 2)]
        public byte[] Phone;

    }

    #endregion

    #region Конструкторы

    /// <summary>
    /// Each construction changes process-wide ServicePointManager settings, which affect every
    /// connection managed by that class in the process, not just this client.
    /// </summary>
    public LicenseServiceProxy(System.ServiceModel.Channels.Binding binding, EndpointAddress address)
        : base(binding, address)
    {
        ServicePointManager.Expect100Continue = false;
        ServicePointManager.DefaultConnectionLimit = 1000000000;
    }

    /// <summary>
    /// A non-null proxy is installed as the process default web proxy, and the binding uses the
    /// default proxy, which is how the proxy reaches this client. A null proxy leaves the current
    /// default unchanged.
    /// </summary>
    public static ILicense GetLicenseServiceProxy(string server, int port = 0, IWebProxy proxy = null)
    {
        if (proxy != null)
        {
            WebRequest.DefaultWebProxy = proxy;
        }
        // With port 0 the server text is used as given. Any other port is appended after a colon
        // and before the service path, so 8443 adds ":8443".
        var remoteAddress = port == 0 ? new EndpointAddress($"{server}/License.svc") : new EndpointAddress($"{server}:{port}/License.svc");
        var binding = new BasicHttpBinding { UseDefaultWebProxy = true }; 
        // Plain http gets the credential-only transport mode, which has no encryption; any other
        // scheme, such as https, gets full transport security.
        binding.Security = remoteAddress.Uri.Scheme == "http"
            ? new BasicHttpSecurity { Mode = BasicHttpSecurityMode.TransportCredentialOnly }
            : new BasicHttpSecurity { Mode = BasicHttpSecurityMode.Transport };

        var proxyObj = new LicenseServiceProxy(binding, remoteAddress);
        // The check result is discarded, and the client is returned even when it failed to open.
        // IsConnected cannot be reached through the ILicense return type without a cast.
        proxyObj.CheckConnection();

        return proxyObj;
    }
    #endregion

    #region Свойства
    public bool IsConnected { get; private set; }

    #endregion

    /// <summary>
    /// Opens a client that is new or closed, and aborts and then reopens one that is faulted; other
    /// states are left as they are. IsConnected ends true only in the Opened state, and any
    /// exception leaves it false.
    /// </summary>
    public bool CheckConnection()
    {
        IsConnected = false;
        try
        {
            switch (State)
            {
                case CommunicationState.Created:
                case CommunicationState.Closed:
                    Open();
                    break;
                case CommunicationState.Faulted:
                    Abort();
                    Open();
                    break;
            }

            IsConnected = State == CommunicationState.Opened;
        }
        catch
        {
            IsConnected = false;
        }
        return IsConnected;
    }
    #region Методы

    /// <summary>
    /// Copies a structure's marshaled bytes through unmanaged memory. The memory is freed in
    /// finally even when marshaling throws. For Account the result is the 604-byte block.
    /// </summary>
    protected byte[] WriteStruct<T>(T data)
    {
        var structSize = Marshal.SizeOf(data);
        var buffer = new byte[structSize];
        var pStruct = Marshal.AllocHGlobal(structSize);
        try
        {
            Marshal.StructureToPtr(data, pStruct, true);
            Marshal.Copy(pStruct, buffer, 0, structSize);
            return buffer;
        }
        finally
        {
            Marshal.FreeHGlobal(pStruct);
        }
    }

    #endregion

    #region Реализация ILicense

    public bool Ping(string username)
    {
        return Channel.Ping(username);
    }

    public CommonResult DemoLicenseEx(string data, byte[] hardware)
    {
        return Channel.DemoLicenseEx(data, hardware);
    }
    public LicenseResult DemoLicenseEx2(string data, byte[] hardware)
    {
        return Channel.DemoLicenseEx2(data, hardware);
    }

    public CommonResult DemoLicense(int progId, string name, string email, string phone, byte[] hardware)
    {
        // name, email and phone must not be null, because PadLeft is called on them. Each value is
        // left-padded with spaces to 100 characters and encoded as UTF-16, which gives 200 bytes
        // for text of up to 100 characters; for example "Ann" becomes 97 spaces followed by Ann.
        var data = new Account
        {
            ProgId = progId,
            Name = Encoding.Unicode.GetBytes(name.PadLeft(100)),
            Email = Encoding.Unicode.GetBytes(email.PadLeft(100)),
            Phone = Encoding.Unicode.GetBytes(phone.PadLeft(100)),
        };
        // The user data travels inside this Base64 text rather than as separate parameters.
        var base64 = WriteStruct(data).Base64Encode();

        return Channel.DemoLicenseEx(base64, hardware);
    }

    /// <summary>
    /// Packs the data the same way as DemoLicense but sends it through DemoLicenseEx2, so the reply
    /// is a LicenseResult with license bytes.
    /// </summary>
    public LicenseResult DemoLicense2(int progId, string name, string email, string phone, byte[] hardware)
    {
        var data = new Account
        {
            ProgId = progId,
            Name = Encoding.Unicode.GetBytes(name.PadLeft(100)),
            Email = Encoding.Unicode.GetBytes(email.PadLeft(100)),
            Phone = Encoding.Unicode.GetBytes(phone.PadLeft(100)),
        };
        var base64 = WriteStruct(data).Base64Encode();

        return Channel.DemoLicenseEx2(base64, hardware);
    }

    public LicenseResult HaspLicense(int progId, uint haspId, byte[] hardware)
    {
        return Channel.HaspLicense(progId, haspId, hardware);
    }

    public LicenseResult ComputerLicense(int progId, uint number, byte[] hardware)
    {
        return Channel.ComputerLicense(progId, number, hardware);
    }

    public LicenseResult RefreshLicense(int progId, uint workplace, byte[] hardware)
    {
        return Channel.RefreshLicense(progId, workplace, hardware);
    }
            
    public TokenResult RequestToken(int progId, uint workplace, byte[] hardware)
    {
        return Channel.RequestToken(progId, workplace, hardware);
    }

    #endregion
}
