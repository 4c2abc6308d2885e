using System;
using System.Security;
using System.Text;
using IXVALIN;

namespace RalsaRex
{
  public class Profile
  {
    public bool IsPrivacyFromGuestsEnabled {
      get {
        if (Numeric.ToBool(RequireLogin) && Numeric.ToBool(PrivacyFromGuests))
          return true;
        else if (Numeric.ToBool(ClubMode) && Numeric.ToBool(PrivacyFromGuests))
          return true;
        else
          return false;
      }
    }

    public string Name = "Sample Radio";
    public string City = "Salinas";
    public string State = "CA";
    public string Country = "United States";
    public string Description = "Welcome to my remote using a dummy radio with a fake antenna.";
    public string PopUpMessage = "";
    public string GridSquare = "CM96er";
    public string RadioServerPort = "4525";
    public string FlashPolicyServer = "True";
    public string SilverlightPolicyServer = "True";
    public string RadioName = "Dummy";
    public string Version = API.GetVersionNumber();
    public string UseVOIP = true.ToString();
    public string UseDirectSound = "False";
    public string PlaybackDevice = "";
    public string CaptureDevice = "";
    public string Volume = "";
    public string MicLevel = "";
    public string VOIPPort = "4524";

    public static class AudioTypes
    {
      public static string UnrealMediaServer = "Unreal Media Server (Classic)";
      public static string UnrealMediaServerFlashPlayer = "Unreal Media Server (Flash Player)";
      public static string FlashMediaServer = "Flash Media Server";
      public static string IcecastShoutcast = "Icecast";
      public static string Disabled = "Disabled";
    }

    public string AudioType = AudioTypes.Disabled;
    public string AudioDomain = "relay.example";
    public string AudioPort = "5119";
    public string AudioAlias = "ft857";
    public string AudioSkype = "";
    public string AudioUrl = "";
    public string AudioUrlTitle = "";

    public string Publish = "False";
    public string RequireLogin = "False";
    public string APIKey = API.GetApiKey();
    public string UseUnicode = "False";
    public string GuestsCantRead = "False";
    public string ReservedSlots = "True";
    public string AskToTune = "True";
    public string WaitToTune = "False";
    public string WaitToUnKey = "True";
    public string CanTX = "0";
    public string Domain = "";
    public string IxvalinUrl = "";
    public string ShortUrl = "0";
    public string ORBID = "0";
    public string IPv6Enabled = "False";
    public string DisablePttIfNoUsers = "True";
    public string TimeoutTimer = "180";
    public string UseProxy = false.ToString();
    public string ProxyHost = "relay.example";
    public string ProxyPort = "9000";
    public string HRD_IpServer = "False";
    public string HRD_IpServerVer = "v5";
    public string HRD_IpServerPort = "7809";
    public string ClubMode = "0";
    public string PrivacyFromGuests = "0";
    public string ClubName = "Sample";
    public string ClubID = "0";
    public string AutoRestrictRemoteToTxAndAdmins = "False";
    public TimeSpan IdleTimeout = TimeSpan.Zero;

    public static Profile FromXML(string file)
    {
      var doc = new XmlDoc(file);
      return FromXmlDoc(doc);
    }

    public static Profile FromXmlDoc(XmlDoc _config)
    {
      // Load Settings!
      var p = new Profile {
        Name = _config.GetValue("Name").Trim(),
        City = _config.GetValue("City").Trim(),
        State = _config.GetValue("State").Trim(),
        Country = _config.GetValue("Country").Trim(),
        Description = _config.GetValue("Description").Trim(),
        PopUpMessage = _config.GetValue("PopUpMessage").Trim(),
        GridSquare = _config.GetValue("GridSquare").Trim(),
        FlashPolicyServer = true.ToString(),
        SilverlightPolicyServer = false.ToString(),
        RadioServerPort = _config.GetValue("RadioServerPort").Trim(),
        RadioName = _config.GetValue("RadioName").Trim(),
        Version = API.GetVersionNumber().Trim(),
        AudioType = _config.GetValue("AudioType").Trim(),
        AudioDomain = _config.GetValue("AudioDomain").Trim(),
        AudioPort = _config.GetValue("AudioPort").Trim(),
        AudioAlias = _config.GetValue("AudioAlias").Trim(),
        AudioSkype = _config.GetValue("AudioSkype").Trim(),
        AudioUrl = _config.GetValue("AudioUrl").Trim(),
        AudioUrlTitle = _config.GetValue("AudioUrlTitle").Trim(),
        Publish = _config.GetValue("Publish").Trim(),
        RequireLogin = _config.GetValue("RequireLogin").Trim(),
        APIKey = API.GetApiKey().Trim(),
        UseUnicode = false.ToString(),
        AskToTune = _config.GetValue("AskToTune").Trim(),
        WaitToTune = _config.GetValue("WaitToTune").Trim(),
        WaitToUnKey = _config.GetValue("WaitToUnKey").Trim(),
        IPv6Enabled = false.ToString(),
        DisablePttIfNoUsers = _config.GetValue("DisablePttIfNoUsers").Trim(),
        TimeoutTimer = _config.GetValue("TimeoutTimer").Trim(),
        GuestsCantRead = _config.GetValue("GuestsCantRead").Trim(),
        ReservedSlots = _config.GetValue("ReservedSlots").Trim(),
        Domain = _config.GetValue("Domain").Trim(),
        IxvalinUrl = _config.GetValue("CustomOrbUrl").Trim(),
        ShortUrl = _config.GetValue("ShortUrl").Trim(),
        ORBID = _config.GetValue("ORBID").Trim(),
        UseProxy = false.ToString(),
        ProxyHost = _config.GetValue("ProxyHost").Trim(),
        ProxyPort = _config.GetValue("ProxyPort").Trim(),
        UseVOIP = true.ToString(),
        UseDirectSound = _config.GetBool("UseDirectSound").ToString(),
        PlaybackDevice = _config.GetValue("PlaybackDevice"),
        CaptureDevice = _config.GetValue("CaptureDevice"),
        VOIPPort = _config.GetValue("VOIPPort").Trim(),
        Volume = _config.GetValue("Volume").Trim(),
        MicLevel = _config.GetValue("MicLevel").Trim(),
        HRD_IpServer = _config.GetValue("HRD_IpServer").Trim(),
        HRD_IpServerPort = _config.GetValue("HRD_IpServerPort").Trim(),
        HRD_IpServerVer = _config.GetValue("HRD_IpServerVer").Trim(),
        ClubMode = _config.GetValue("ClubMode").Trim(),
        PrivacyFromGuests = _config.GetValue("ClubPrivacyFromGuests").Trim(),
        ClubName = _config.GetValue("ClubName").Trim(),
        ClubID = _config.GetValue("ClubID").Trim(),
        CanTX = _config.GetValue("CanTX").Trim()
      };

      if (_config.GetValue("IdleTimeout").Length > 0 && Numeric.IsNumeric(_config.GetValue("IdleTimeout")))
        p.IdleTimeout = TimeSpan.FromHours(Double.Parse(_config.GetValue("IdleTimeout")));
      else
        p.IdleTimeout = TimeSpan.Zero;

      p.AutoRestrictRemoteToTxAndAdmins =
        _config.GetValue("AutoRestrictRemoteToTxAndAdmins").Trim();

      return p;
    }

    public string ToXML()
    {
      var buf = new StringBuilder();

      buf.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?><Profile>");
      buf.Append("<!-- RCFserver Settings -->");
      buf.Append("<RadioServerPort>" + RadioServerPort + "</RadioServerPort>");
      buf.Append(
          "<!-- Unicode is deprecated...now using UTF8 only for web browser support -->");
      buf.Append("<UseUnicode>" + false.ToString() +
              "</UseUnicode>");
      buf.Append(
          "<!-- Bind to IPv6 address only; if false, IPv4 only (false by default) -->");
      buf.Append("<IPv6Enabled>" + false.ToString() +
              "</IPv6Enabled>");
      buf.Append("<!-- Proxy Settings, if behind firewall/router. -->");
      buf.Append("<UseProxy>" + false.ToString() + "</UseProxy>");
      buf.Append("<ProxyHost>" + SecurityElement.Escape(ProxyHost) + "</ProxyHost>");
      buf.Append("<ProxyPort>" + ProxyPort + "</ProxyPort>");
      buf.Append(
          "<!-- Policy Servers (Allows Flash / Silverlight based clients) -->");
      buf.Append("<FlashPolicyServer>" + true.ToString() +
              "</FlashPolicyServer>");
      buf.Append("<SilverlightPolicyServer>" +
              false.ToString() + "</SilverlightPolicyServer>");
      buf.Append("<!-- HRD IP Server Emulation -->");
      buf.Append("<HRD_IpServer>" + HRD_IpServer + "</HRD_IpServer>");
      buf.Append("<HRD_IpServerVer>" + HRD_IpServerVer +
              "</HRD_IpServerVer>");
      buf.Append("<HRD_IpServerPort>" + HRD_IpServerPort +
              "</HRD_IpServerPort>");
      buf.Append("<!-- VoIP Server -->");
      buf.Append("<UseVOIP>" + true.ToString() + "</UseVOIP>");
      buf.Append("<UseDirectSound>" + UseDirectSound + "</UseDirectSound>");
      buf.Append("<PlaybackDevice>" + SecurityElement.Escape(PlaybackDevice) + "</PlaybackDevice>");
      buf.Append("<CaptureDevice>" + SecurityElement.Escape(CaptureDevice) + "</CaptureDevice>");
      buf.Append("<VOIPPort>" + VOIPPort + "</VOIPPort>");
      buf.Append("<Volume>" + Volume + "</Volume>");
      buf.Append("<MicLevel>" + MicLevel + "</MicLevel>");
      buf.Append("<!-- 3rd Party Audio (Unreal Media Server,Icecast,Shoutcast,etc.) -->");
      buf.Append("<AudioType>" + AudioType + "</AudioType>");
      buf.Append("<AudioDomain>" + SecurityElement.Escape(AudioDomain) + "</AudioDomain>");
      buf.Append("<AudioPort>" + AudioPort + "</AudioPort>");
      buf.Append("<AudioAlias>" + SecurityElement.Escape(AudioAlias) + "</AudioAlias>");
      buf.Append("<!-- Skype Account for Radio? -->");
      buf.Append("<AudioSkype>" + SecurityElement.Escape(AudioSkype) + "</AudioSkype>");
      buf.Append("<!-- Special Audio URL? -->");
      buf.Append("<AudioUrl>" + SecurityElement.Escape(AudioUrl) + "</AudioUrl>");
      buf.Append("<AudioUrlTitle>" + SecurityElement.Escape(AudioUrlTitle) + "</AudioUrlTitle>");
      buf.Append("<!-- Basic Security -->");
      buf.Append("<RequireLogin>" + RequireLogin + "</RequireLogin>");
      buf.Append("<GuestsCantRead>" + GuestsCantRead + "</GuestsCantRead>");
      buf.Append("<ReservedSlots>" + ReservedSlots + "</ReservedSlots>");
      buf.Append("<AskToTune>" + AskToTune + "</AskToTune>");
      buf.Append("<WaitToTune>" + WaitToTune + "</WaitToTune>");
      buf.Append("<WaitToUnKey>" + WaitToUnKey + "</WaitToUnKey>");
      buf.Append("<TimeoutTimer>" + TimeoutTimer + "</TimeoutTimer>");
      buf.Append("<DisablePttIfNoUsers>" + DisablePttIfNoUsers +
              "</DisablePttIfNoUsers>");
      buf.Append("<AutoRestrictRemoteToTxAndAdmins>" + AutoRestrictRemoteToTxAndAdmins +
                 "</AutoRestrictRemoteToTxAndAdmins>");
      buf.Append("<CanTX>" + CanTX + "</CanTX>");
      buf.Append("<IdleTimeout>" + IdleTimeout.TotalHours + "</IdleTimeout>");
      buf.Append("<!-- Club Mode Settings -->");
      buf.Append("<ClubMode>" + ClubMode + "</ClubMode>");
      buf.Append("<ClubPrivacyFromGuests>" + PrivacyFromGuests +
              "</ClubPrivacyFromGuests>");
      buf.Append("<ClubName>" + SecurityElement.Escape(ClubName) + "</ClubName>");
      buf.Append("<ClubID>" + ClubID + "</ClubID>");
      buf.Append("<!-- Publishing -->\n");
      buf.Append("<Publish>" + Publish + "</Publish>");
      buf.Append("<Name>" + SecurityElement.Escape(Name) + "</Name>");
      buf.Append("<City>" + SecurityElement.Escape(City) + "</City>");
      buf.Append("<State>" + SecurityElement.Escape(State) + "</State>");
      buf.Append("<Country>" + SecurityElement.Escape(Country) + "</Country>");
      buf.Append("<Description>" + SecurityElement.Escape(Description) +
              "</Description>");
      buf.Append("<PopUpMessage>" + SecurityElement.Escape(PopUpMessage) +
          "</PopUpMessage>");
      buf.Append("<GridSquare>" + SecurityElement.Escape(GridSquare) + "</GridSquare>");
      buf.Append("<Domain>" + SecurityElement.Escape(Domain) + "</Domain>");
      buf.Append("<CustomOrbUrl>" + SecurityElement.Escape(IxvalinUrl) + "</CustomOrbUrl>");
      buf.Append("<ShortUrl>" + ShortUrl + "</ShortUrl>");
      buf.Append("<!-- Modified by RCForb - DO NOT EDIT BELOW THIS LINE -->");
      buf.Append("<Version>" + Version + "</Version>");
      buf.Append("<RadioName>" + SecurityElement.Escape(RadioName) + "</RadioName>");
      buf.Append("<ORBID>" + ORBID + "</ORBID>");
      buf.Append("<LastSaved>" + DateTime.Now.ToString() + "</LastSaved>");
      buf.Append("</Profile>");
      return buf.ToString();
    }

    public bool SaveXML(string file)
    {
      var doc = XmlDoc.FromXML(ToXML());
      if (doc != null)
        return doc.Save(file);

      return false;
    }

  }
}
