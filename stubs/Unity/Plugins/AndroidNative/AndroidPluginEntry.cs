// Stand-in for the game's Android device plugin (AndroidPluginEntry, the Java activity object the game
// calls through AndroidJavaObject): answers the device questions from this machine: GetLlaveroUID is
// the SHA1 of machine + user name, GetIMEISHA1 the SHA1 of the machine name and OS, GetMacSHA1 the
// SHA1 of the first network card's MAC address, IsTablet 0; EnviarEmail only logs (no mail client here).
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class AndroidPluginEntry : AndroidJavaObject
{
    private static AndroidPluginEntry _instance;

    public static AndroidPluginEntry Instance
    {
        get
        {
            if (_instance == null)
                _instance = new AndroidPluginEntry();
            return _instance;
        }
    }

    private AndroidPluginEntry() : base("com.prinotra.AndroidPluginEntry")
    {
    }

    public override T Call<T>(string methodName, params object[] args)
    {
        object resultado;
        switch (methodName)
        {
            case "GetLlaveroUID":
                resultado = Sha1(Environment.MachineName + "/" + Environment.UserName);
                break;
            case "GetIMEISHA1":
                resultado = Sha1(Environment.MachineName + "/" + Environment.OSVersion.VersionString);
                break;
            case "GetMacSHA1":
                resultado = Sha1(PrimeraMac());
                break;
            case "IsTablet":
                resultado = 0;
                break;
            default:
                return base.Call<T>(methodName, args);
        }
        return (T)Convert.ChangeType(resultado, typeof(T));
    }

    public override void Call(string methodName, params object[] args)
    {
        if (methodName == "EnviarEmail")
        {
            Debug.Log("AndroidPluginEntry.EnviarEmail: " + string.Join(" | ", (args ?? new object[0]).Select(a => a == null ? "null" : a.ToString()).ToArray()));
            return;
        }
        base.Call(methodName, args);
    }

    private static string PrimeraMac()
    {
        try
        {
            NetworkInterface tarjeta = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .FirstOrDefault(n => n.GetPhysicalAddress().GetAddressBytes().Length > 0);
            if (tarjeta != null)
                return tarjeta.GetPhysicalAddress().ToString();
        }
        catch (NetworkInformationException)
        {
        }
        return Environment.MachineName;
    }

    private static string Sha1(string texto)
    {
        using (SHA1 sha = SHA1.Create())
        {
            byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(texto));
            return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
        }
    }
}
