// Stand-in for the Cryptolens licensing SDK (SKM.V3, SKM.V3.Models, SKM.V3.Methods, SKGL) and its
// licence server. There is no licence server here: every server call refuses with an error result
// and a message, and no signature is valid, since no vendor key is here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace SKM.V3
{
  public class DataObject
  {
    public string Name { get; set; }
    public int IntValue { get; set; }

    public bool DecrementIntValue(string token, int decrementValue, LicenseKey licenseKey) => false;
  }

  public class ActivationData
  {
    public string Mid { get; set; }
    public string FriendlyName { get; set; }
    public DateTime Time { get; set; }
  }

  public class LicenseKey
  {
    public string Key { get; set; }
    public DateTime Expires { get; set; }
    public DateTime SignDate { get; set; }
    public bool Block { get; set; }
    public int MaxNoOfMachines { get; set; }
    public List<DataObject> DataObjects { get; set; } = new List<DataObject>();
    public List<ActivationData> ActivatedMachines { get; set; } = new List<ActivationData>();

    /// <summary>Checks the server's signature with the vendor's public key; no key here verifies one.</summary>
    public bool IsValid(string rsaPublicKey) => false;

    public string SaveAsString() => JsonSerializer.Serialize(this);

    /// <summary>The licence saved in the string, or null when the string holds none.</summary>
    public LicenseKey LoadFromString(string rsaPublicKey, string licenseString)
    {
      if (string.IsNullOrWhiteSpace(licenseString)) return null;
      try { return JsonSerializer.Deserialize<LicenseKey>(licenseString); }
      catch (JsonException) { return null; }
    }

    public LicenseKey LoadFromFile(string file, string rsaPublicKey)
    {
      try { return LoadFromString(rsaPublicKey, File.ReadAllText(file)); }
      catch (IOException) { return null; }
    }
  }

}

namespace SKM.V3.Models
{
  public static class LicenseKeyExtensions
  {
    /// <summary>The licence when this machine is among its activated machines, else null.</summary>
    public static SKM.V3.LicenseKey IsOnRightMachine(this SKM.V3.LicenseKey licenseKey, string machineCode, bool isFloatingLicense, bool allowOverdraft) =>
      licenseKey?.ActivatedMachines.Exists(m => m.Mid == machineCode) == true ? licenseKey : null;

    public static bool IsValid(this SKM.V3.LicenseKey licenseKey) => licenseKey != null;
  }

  public enum ResultType { Success, Error }

  public class BasicResult
  {
    public ResultType Result { get; set; }
    public string Message { get; set; }
  }

  public class KeyInfoResult : BasicResult
  {
    public LicenseKey LicenseKey { get; set; }
  }

  public class CreateKeyResult : BasicResult
  {
    public string Key { get; set; }
  }

  public class ActivateModel
  {
    public string Key { get; set; }
    public int ProductId { get; set; }
    public bool Sign { get; set; }
    public string MachineCode { get; set; }
    public string FriendlyName { get; set; }
  }

  public class CreateTrialKeyModel
  {
    public int ProductId { get; set; }
    public string MachineCode { get; set; }
  }

  public class DeactivateModel
  {
    public string Key { get; set; }
    public int ProductId { get; set; }
    public string MachineCode { get; set; }
  }
}

namespace SKM.V3.Methods
{
  using SKM.V3.Models;

  /// <summary>The licence server: it refuses every request.</summary>
  public static class Key
  {
    internal const string Refusal = "Request refused: no licence server can be reached from this machine.";

    public static KeyInfoResult Activate(string token, ActivateModel parameters) => new KeyInfoResult { Result = ResultType.Error, Message = Refusal };
    public static CreateKeyResult CreateTrialKey(string token, CreateTrialKeyModel parameters) => new CreateKeyResult { Result = ResultType.Error, Message = Refusal };
    public static BasicResult Deactivate(string token, DeactivateModel parameters) => new BasicResult { Result = ResultType.Error, Message = Refusal };
  }
}

namespace SKGL
{
  public static class SKM
  {
    /// <summary>This machine's code: its name hashed with the given hash.</summary>
    public static string getMachineCode(Func<string, string> hash) => hash(Environment.MachineName);

    public static string getSHA1(string s) =>
      Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(s)));
  }
}
