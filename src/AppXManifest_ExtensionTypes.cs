using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace LookAtAppVFile
{
  public partial class AppXManifest
  {
    /// <summary>
    /// Collects the Class entries of a shell extension's Classes section into a new list and
    /// returns it, even when it is empty. The outer try ends the walk on any reader exception and
    /// returns what was gathered so far, so malformed XML yields a partial list rather than an
    /// error.
    /// </summary>
    private List<AppVManifest.ShellExtension_Class> ParseAShellExHandlerClasses(XmlReader xC)
    {
      List<AppVManifest.ShellExtension_Class> x = new List<AppVManifest.ShellExtension_Class>();
      try
      {
        while (xC.Read())
        {
          // A continue inside the inner switch continues this while loop, so matched elements skip
          // the unknown-element logging below; a break only leaves the switch, so both paths go on
          // to the next Read.
          switch (xC.NodeType)
          {
            case XmlNodeType.Element:
              // Upper-casing makes the match case-insensitive; for example, "appv:Class" becomes
              // "APPV:CLASS". Both the prefixed and the plain spellings are listed, so either form
              // of the element is accepted.
              switch (xC.Name.ToUpper())
              {
                case "CLASSES": continue;
                case "APPV:CLASSES": continue;
                case "CLASS":
                case "APPV:CLASS":
                  // A Class with attributes takes its name from the Name attribute, which
                  // GetAttribute returns as null when that attribute is absent. A Class with no
                  // attributes gets only a value, and its name is left unset.
                  if (xC.HasAttributes)
                  {
                    // A failure while reading one Class is swallowed and that entry is not added;
                    // the walk then continues with the next node.
                    try
                    {
                      AppVManifest.ShellExtension_Class sexCi = new AppVManifest.ShellExtension_Class();
                      sexCi.name = xC.GetAttribute("Name");
                      // ReadElementContentToEndTag leaves the reader on the element's end tag,
                      // so the loop's next Read moves past it.
                      sexCi.value = ReadElementContentToEndTag(xC);
                      x.Add(sexCi);
                    }
                    catch { }
                  }
                  else
                  {
                    try
                    {
                      AppVManifest.ShellExtension_Class sexC = new AppVManifest.ShellExtension_Class();
                      sexC.value = ReadElementContentToEndTag(xC);
                      x.Add(sexC);
                    }
                    catch { }
                  }
                  continue;
              }
              // Only unmatched element names reach here. After logging, the next Read steps into
              // the unknown element's children, so any Class nested inside it is still collected.
              Unknown4Debug(xC.Name);
              ManifestDebugToLog(11, "AppXManifest:Extensions.ShellExtensions.Classes Unknown element=" + xC.Name);
              break;
            // SignificantWhitespace is reported rather than skipped like ordinary Whitespace; text
            // and any other node type fall to the default and are reported the same way.
            case XmlNodeType.SignificantWhitespace: Unknown4DebugType(xC.NodeType.ToString()); break;
            case XmlNodeType.Attribute: continue;
            case XmlNodeType.Whitespace: continue;
            case XmlNodeType.EndElement: continue;
            default:
              Unknown4DebugType(xC.NodeType.ToString()); break;
          }
        }
      }
      catch { }
      return x;
    }
    /// <summary>
    /// Builds one browser-plugin record from a subtree whose first node is the BrowserPlugin
    /// element itself. If several BrowserPlugin elements appear, later ones overwrite the
    /// subcategory and may replace the registration and COM data in the same record. An exception
    /// from the registration parsers below ParseThisBHO is not caught here and passes to this
    /// method's caller.
    /// </summary>
    private AppVManifest.Extension_BrowserHelperObject ParseABrowserPlugin(XmlReader xB)
    {
      AppVManifest.Extension_BrowserHelperObject x = new AppVManifest.Extension_BrowserHelperObject();
      while (xB.Read())
      {
        switch (xB.NodeType)
        {
          case XmlNodeType.Element:
            switch (xB.Name.ToUpper())
            {
              case "EXTENSION": continue;
              case "APPV:EXTENSION": continue;
              case "BROWSERPLUGIN":
              case "APPV:BROWSERPLUGIN":
                // A BrowserPlugin with no attributes has no Subcategory to dispatch on, so it is
                // skipped. The next Read then enters its children, which match none of these cases
                // and are logged as unknown.
                if (!xB.HasAttributes) continue;
                string subcategory = xB.GetAttribute("Subcategory");
                // The raw attribute is stored first, so an unrecognised or "BrowserPlugin"
                // subcategory keeps its original text. The two known values are then replaced with
                // fixed casing; for example, Subcategory="toolband" upper-cases to TOOLBAND and is
                // stored as "ToolBand".
                x.subcategory = subcategory;
                // A missing attribute gives null, which the null-conditional passes through
                // unchanged; a null switch value matches no case label and goes to default.
                switch (subcategory?.ToUpper())
                {
                  // A BrowserPlugin subcategory records only the attribute, and its children are
                  // then walked by this loop and logged as unknown.
                  case "BROWSERPLUGIN": continue;
                  case "APPV:BROWSERPLUGIN": continue;
                  case "BROWSERHELPEROBJECT":
                  case "APPV:BROWSERHELPEROBJECT":
                    x.subcategory = "BrowserHelperObject";
                    // ParseThisBHO fills the same record x in place rather than returning a new
                    // one, and ReadSubtree limits it to this element and its descendants.
                    ParseThisBHO(x, xB.ReadSubtree());
                    continue;
                  case "TOOLBAND":
                  case "APPV:TOOLBAND":
                    x.subcategory = "ToolBand";
                    ParseThisBHO(x, xB.ReadSubtree());
                    continue;
                  default:
                    // For any other subcategory, including a missing one, the element's inner XML
                    // is kept as a string in unknownsubcategories so the data is not lost; a
                    // failure while reading it is only logged.
                    Unknown4Debug(subcategory);
                    try
                    {
                      string sType = ReadInnerXmlToEndTag(xB);
                      x.unknownsubcategories.Add(sType);
                    }
                    catch (Exception ex)
                    {
                      ManifestDebugToLog(11, "AppXManifest:Extension.BHO.UnknownType ERR=" + ex.Message);
                    }
                    continue;
                }
            }
            Unknown4Debug(xB.Name);
            ManifestDebugToLog(11, "AppXManifest:Extensions.BHOExtension Unknown element=" + xB.Name);
            break;
          case XmlNodeType.SignificantWhitespace: Unknown4DebugType(xB.NodeType.ToString()); break;
          case XmlNodeType.Attribute: continue;
          case XmlNodeType.Whitespace: continue;
          case XmlNodeType.EndElement: continue;
          default:
            Unknown4DebugType(xB.NodeType.ToString()); break;
        }
      }
      return x;
    }
    /// <summary>
    /// Fills the given record from one BrowserPlugin subtree; the Registration and COM children are
    /// each handed to their own parser through ReadSubtree.
    /// </summary>
    private void ParseThisBHO(AppVManifest.Extension_BrowserHelperObject bho, XmlReader xB)
    {
      while (xB.Read())
      {
        switch (xB.NodeType)
        {
          case XmlNodeType.Element:
            switch (xB.Name.ToUpper())
            {
              case "BROWSERPLUGIN": continue;
              case "APPV:BROWSERPLUGIN": continue;
              case "REGISTRATION":
              case "APPV:REGISTRATION":
                AppVManifest.BHO_Registration bhoR = ProcessABHORegistration(xB.ReadSubtree());
                // A null result means the Registration held no BrowserHelperObject or ToolBand
                // child. Skipping the assignment keeps any registration already stored from an
                // earlier element.
                if (bhoR == null) continue;
                bho.registration = bhoR;
                continue;
              case "COM":
              case "APPV:COM":
                // Unlike the registration, COM is always assigned, because ParseAComObject returns
                // a new object even when the subtree yields nothing. A second COM element
                // therefore replaces the first.
                bho.com = ParseAComObject(xB.ReadSubtree());
                continue;
            }
            Unknown4Debug(xB.Name);
            ManifestDebugToLog(11, "AppXManifest:Extensions.BHOExtension Unknown element=" + xB.Name);
            break;
          case XmlNodeType.SignificantWhitespace: Unknown4DebugType(xB.NodeType.ToString()); break;
          case XmlNodeType.Attribute: continue;
          case XmlNodeType.Whitespace: continue;
          case XmlNodeType.EndElement: continue;
          default:
            Unknown4DebugType(xB.NodeType.ToString()); break;
        }
      }
    }
    /// <summary>
    /// Returns null when the subtree has no BrowserHelperObject or ToolBand element. Both kinds are
    /// parsed the same way by ParseABho2, and when more than one appears the last one read wins.
    /// </summary>
    private AppVManifest.BHO_Registration ProcessABHORegistration(XmlReader xB)
    {
      AppVManifest.BHO_Registration x = null;
      while (xB.Read())
      {
        switch (xB.NodeType)
        {
          case XmlNodeType.Element:
            switch (xB.Name.ToUpper())
            {
              case "REGISTRATION": continue;
              case "APPV:REGISTRATION": continue;
              case "BROWSERHELPEROBJECT":
              case "APPV:BROWSERHELPEROBJECT":
                x = ParseABho2(xB.ReadSubtree());
                continue;
              case "TOOLBAND":
              case "APPV:TOOLBAND":
                x = ParseABho2(xB.ReadSubtree());
                continue;
            }
            Unknown4Debug(xB.Name);
            ManifestDebugToLog(11, "AppXManifest:Extensions.BHOExtension.Registration Unknown element=" + xB.Name);
            break;
          case XmlNodeType.SignificantWhitespace: Unknown4DebugType(xB.NodeType.ToString()); break;
          case XmlNodeType.Attribute: continue;
          case XmlNodeType.Whitespace: continue;
          case XmlNodeType.EndElement: continue;
          default:
            Unknown4DebugType(xB.NodeType.ToString()); break;
        }
      }
      return x;
    }
    /// <summary>
    /// Reads an Id and a Location from one BrowserHelperObject or ToolBand subtree into a new
    /// registration. Fields whose elements are absent stay unset, and a repeated element overwrites
    /// the earlier value. Exceptions from the reads pass up through ProcessABHORegistration,
    /// ParseThisBHO and ParseABrowserPlugin, none of which catch them.
    /// </summary>
    private AppVManifest.BHO_Registration ParseABho2(XmlReader xB)
    {
      AppVManifest.BHO_Registration x = new AppVManifest.BHO_Registration();
      while (xB.Read())
      {
        switch (xB.NodeType)
        {
          case XmlNodeType.Element:
            switch (xB.Name.ToUpper())
            {
              case "BROWSERHELPEROBJECT": continue;
              case "APPV:BROWSERHELPEROBJECT": continue;
              case "TOOLBAND": continue;
              case "APPV:TOOLBAND": continue;
              case "ID":
              case "APPV:ID":
                // ReadElementContentToEndTag throws if the element holds child elements, and that
                // exception reaches the caller.
                x.id = ReadElementContentToEndTag(xB);
                continue;
              case "LOCATION":
              case "APPV:LOCATION":
                x.location = ParseABhoLocation(xB.ReadSubtree());
                continue;
            }
            Unknown4Debug(xB.Name);
            ManifestDebugToLog(11, "AppXManifest:Extensions.BHOExtension.bho Unknown element=" + xB.Name);
            break;
          case XmlNodeType.SignificantWhitespace: Unknown4DebugType(xB.NodeType.ToString()); break;
          case XmlNodeType.Attribute: continue;
          case XmlNodeType.Whitespace: continue;
          case XmlNodeType.EndElement: continue;
          default:
            Unknown4DebugType(xB.NodeType.ToString()); break;
        }
      }
      return x;
    }
    /// <summary>
    /// Splits a Location into optional x86 and x64 parts, and a missing part leaves that field
    /// unset. Each part gets its own subtree, so its Name and NoExplorerDword are stored under the
    /// right architecture.
    /// </summary>
    private AppVManifest.BHO_Location ParseABhoLocation(XmlReader xB)
    {
      AppVManifest.BHO_Location x = new AppVManifest.BHO_Location();
      while (xB.Read())
      {
        switch (xB.NodeType)
        {
          case XmlNodeType.Element:
            switch (xB.Name.ToUpper())
            {
              case "LOCATION": continue;
              case "APPV:LOCATION": continue;
              case "X86":
              case "APPV:X86":
                x.x86 = ParseABhoLocx86(xB.ReadSubtree());
                continue;
              case "X64":
              case "APPV:X64":
                x.x64 = ParseABhoLocx64(xB.ReadSubtree());
                continue;
            }
            Unknown4Debug(xB.Name);
            ManifestDebugToLog(11, "AppXManifest:Extensions.BHOExtension.bho.loc Unknown element=" + xB.Name);
            break;
          case XmlNodeType.SignificantWhitespace: Unknown4DebugType(xB.NodeType.ToString()); break;
          case XmlNodeType.Attribute: continue;
          case XmlNodeType.Whitespace: continue;
          case XmlNodeType.EndElement: continue;
          default:
            Unknown4DebugType(xB.NodeType.ToString()); break;
        }
      }
      return x;
    }
    /// <summary>
    /// Reads one x86 location. The Register attribute sits on the X86 element itself, which is the
    /// first node the subtree reader returns, so it is read before the child elements. Exceptions
    /// from the content reads are not caught here.
    /// </summary>
    private AppVManifest.BHO_X86 ParseABhoLocx86(XmlReader xB)
    {
      AppVManifest.BHO_X86 x = new AppVManifest.BHO_X86();
      while (xB.Read())
      {
        switch (xB.NodeType)
        {
          case XmlNodeType.Element:
            switch (xB.Name.ToUpper())
            {
              case "X86":
              case "APPV:X86":
                // An X86 element with no attributes leaves register unset. When only other
                // attributes are present, GetAttribute returns null and register is set to null.
                if (!xB.HasAttributes) continue;
                x.register = xB.GetAttribute("Register");
                continue;
              case "NAME":
              case "APPV:NAME":
                x.name = ReadElementContentToEndTag(xB);
                continue;
              case "NOEXPLORERDWORD":
              case "APPV:NOEXPLORERDWORD":
                x.noexplorerdword = ReadElementContentToEndTag(xB);
                continue;
            }
            Unknown4Debug(xB.Name);
            ManifestDebugToLog(11, "AppXManifest:Extensions.BHOExtension.bho.loc.x86 Unknown element=" + xB.Name);
            break;
          case XmlNodeType.SignificantWhitespace: Unknown4DebugType(xB.NodeType.ToString()); break;
          case XmlNodeType.Attribute: continue;
          case XmlNodeType.Whitespace: continue;
          case XmlNodeType.EndElement: continue;
          default:
            Unknown4DebugType(xB.NodeType.ToString()); break;
        }
      }
      return x;
    }
    /// <summary>
    /// Mirrors ParseABhoLocx86 for the X64 element, filling a BHO_X64 with the same cases and the
    /// same handling of Register, Name and NoExplorerDword.
    /// </summary>
    private AppVManifest.BHO_X64 ParseABhoLocx64(XmlReader xB)
    {
      AppVManifest.BHO_X64 x = new AppVManifest.BHO_X64();
      while (xB.Read())
      {
        switch (xB.NodeType)
        {
          case XmlNodeType.Element:
            switch (xB.Name.ToUpper())
            {
              case "X64":
              case "APPV:X64":
                if (!xB.HasAttributes) continue;
                x.register = xB.GetAttribute("Register");
                continue;
              case "NAME":
              case "APPV:NAME":
                x.name = ReadElementContentToEndTag(xB);
                continue;
              case "NOEXPLORERDWORD":
              case "APPV:NOEXPLORERDWORD":
                x.noexplorerdword = ReadElementContentToEndTag(xB);
                continue;
            }
            Unknown4Debug(xB.Name);
            ManifestDebugToLog(11, "AppXManifest:Extensions.BHOExtension.bho.loc.x64 Unknown element=" + xB.Name);
            break;
          case XmlNodeType.SignificantWhitespace: Unknown4DebugType(xB.NodeType.ToString()); break;
          case XmlNodeType.Attribute: continue;
          case XmlNodeType.Whitespace: continue;
          case XmlNodeType.EndElement: continue;
          default:
            Unknown4DebugType(xB.NodeType.ToString()); break;
        }
      }
      return x;
    }

    /// <summary>
    /// Builds one side-by-side assembly record. Only names with the APPV1.1: prefix are matched for
    /// the assembly's fields, so a plain or APPV:-prefixed Name, File or Version is logged as
    /// unknown and dropped. None of the reads is wrapped in a try, so an exception here reaches the
    /// caller.
    /// </summary>
    private AppVManifest.Extension_SxSAssembly ParseASxsAssembly(XmlReader xS)
    {
      AppVManifest.Extension_SxSAssembly x = new AppVManifest.Extension_SxSAssembly();
      while (xS.Read())
      {
        switch (xS.NodeType)
        {
          case XmlNodeType.Element:
            switch (xS.Name.ToUpper())
            {
              case "EXTENSION": continue;
              case "APPV:EXTENSION": continue;
              case "APPV1.1:EXTENSION": continue;
              case "APPV1.1:SXSASSEMBLY": continue;
              case "APPV1.1:PAYLOADFILES": continue;
              // Each File element adds a new payload entry, so repeated Files accumulate, while
              // the single-valued fields below keep only the last occurrence.
              case "APPV1.1:FILE":
                x.payloadfiles.Add(new AppVManifest.SxS_PayloadFile(ReadInnerXmlToEndTag(xS)));
                continue;
              case "APPV1.1:NAME":
                // ReadInnerXmlToEndTag returns the markup inside the element, not just its text, so nested
                // tags or entities are kept as written.
                x.Name = ReadInnerXmlToEndTag(xS);
                continue;
              case "APPV1.1:TYPE":
                x.Type = ReadInnerXmlToEndTag(xS);
                continue;
              case "APPV1.1:LANGUAGE":
                x.Language = ReadInnerXmlToEndTag(xS);
                continue;
              case "APPV1.1:PROCESSORARCHITECTURE":
                x.ProcessorArchitecture = ReadInnerXmlToEndTag(xS);
                continue;
              case "APPV1.1:VERSION":
                x.Version = ReadInnerXmlToEndTag(xS);
                continue;
              case "APPV1.1:PUBLICKEYTOKEN":
                x.PublicKeyToken = ReadInnerXmlToEndTag(xS);
                continue;
              case "APPV1.1:MANIFESTFILE":
                x.ManifestFile = ReadInnerXmlToEndTag(xS);
                continue;
            }
            Unknown4Debug(xS.Name);
            ManifestDebugToLog(11, "AppXManifest:Extensions.SxsAssembly Unknown element=" + xS.Name);
            break;
          case XmlNodeType.SignificantWhitespace: Unknown4DebugType(xS.NodeType.ToString()); break;
          case XmlNodeType.Attribute: continue;
          case XmlNodeType.Whitespace: continue;
          case XmlNodeType.EndElement: continue;
          default:
            Unknown4DebugType(xS.NodeType.ToString()); break;
        }
      }
      return x;
    }

    /// <summary>
    /// Only variables after an Include or Delete element are recorded, each marked by the last of
    /// the two seen. Any Variable that comes before the first of them is skipped without a log
    /// entry.
    /// </summary>
    private void ParseEnvironmentVariables(XmlReader xO)
    {
      // The flag is null until the first Include or Delete, true after Include and false after
      // Delete. End tags are ignored, so the flag is not reset when an Include or Delete element
      // closes.
      bool? vinclude = null;
      while (xO.Read())
      {
        switch (xO.NodeType)
        {
          case XmlNodeType.Element:
            switch (xO.Name.ToUpper())
            {
              case "EXTENSION": continue;
              case "APPV:EXTENSION": continue;
              case "ENVIRONMENTVARIABLES": continue;
              case "APPV:ENVIRONMENTVARIABLES": continue;
              case "INCLUDE":
              case "APPV:INCLUDE":
                vinclude = true;
                continue;
              case "DELETE":
              case "APPV:DELETE":
                vinclude = false;
                continue;
              case "VARIABLE":
              case "APPV:VARIABLE":
                // Any exception while building or adding the entry is swallowed, so that variable
                // is lost with no log entry.
                try
                {
                  // While the flag is still null the Variable is dropped. Otherwise the Name and
                  // Value attributes are copied, each null if absent, and the entry is appended to
                  // the shared manifest.extensions list, so repeated calls add to the same list.
                  if (vinclude.HasValue)
                  {
                    AppVManifest.EnvironmentVariableIncludeChange ev = new AppVManifest.EnvironmentVariableIncludeChange();
                    ev.isInclude = vinclude.Value;
                    ev.name = xO.GetAttribute("Name");
                    ev.value = xO.GetAttribute("Value");
                    manifest.extensions.EnvironmentVarIncludes.Add(ev);
                  }
                }
                catch { }
                continue;
            }
            Unknown4Debug(xO.Name);
            ManifestDebugToLog(11, "AppXManifest:Extensions.EnvironmentVariables Unknown element=" + xO.Name);
            break;
          case XmlNodeType.SignificantWhitespace: Unknown4DebugType(xO.NodeType.ToString()); break;
          case XmlNodeType.Attribute: continue;
          case XmlNodeType.Whitespace: continue;
          case XmlNodeType.EndElement: continue;
          default:
            Unknown4DebugType(xO.NodeType.ToString()); break;
        }
      }
    }
    /// <summary>
    /// Walks an AppPaths section and sends each AppPath element, with its descendants, to
    /// ParseAnAppPathDetail. Nothing is returned because the detail parser adds its result to the
    /// manifest itself.
    /// </summary>
    private void ParseAnAppPath(XmlReader xP)
    {
      while (xP.Read())
      {
        switch (xP.NodeType)
        {
          case XmlNodeType.Element:
            switch (xP.Name.ToUpper())
            {
              case "EXTENSION": continue;
              case "APPV:EXTENSION": continue;
              case "APPPATH":
              case "APPV:APPPATH":
                ParseAnAppPathDetail(xP.ReadSubtree());
                continue;
            }
            Unknown4Debug(xP.Name);
            ManifestDebugToLog(11, "AppXManifest:AppPaths Unknown element=" + xP.Name);
            break;
          case XmlNodeType.SignificantWhitespace: Unknown4DebugType(xP.NodeType.ToString()); break;
          case XmlNodeType.Attribute: continue;
          case XmlNodeType.Whitespace: continue;
          case XmlNodeType.EndElement: continue;
          default:
            Unknown4DebugType(xP.NodeType.ToString()); break;
        }
      }
    }
    private void ParseAnAppPathDetail(XmlReader xD)
    {
      // name starts as an empty string rather than null, so the Length test after the loop needs
      // no null check. The other fields stay null when their elements are absent.
      string name = "";
      string appPath = null;
      string pathEnvVar = null;
      string appId = null;
      string canAcceptURL = null;
      string saveURL = null;
      while (xD.Read())
      {
        switch (xD.NodeType)
        {
          case XmlNodeType.Element:
            switch (xD.Name.ToUpper())
            {
              case "APPPATH": continue;
              case "APPV:APPPATH": continue;
              case "NAME":
              case "APPV:NAME":
                // Each field is read in its own try, so one unreadable element is logged and left
                // at its default while the others are still read. A repeated element overwrites
                // the earlier value.
                try { name = ReadElementContentToEndTag(xD); }
                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:AppPath.Name ERR=" + ex.Message); }
                continue;
              case "CANACCEPTURL":
              case "APPV:CANACCEPTURL":
                try { canAcceptURL = ReadElementContentToEndTag(xD); }
                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:AppPath.CanCaptureUTL ERR=" + ex.Message); }
                continue;
              case "SAVEURL":
              case "APPV:SAVEURL":
                try { saveURL = ReadElementContentToEndTag(xD); }
                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:AppPath.SaveURL ERR=" + ex.Message); }
                continue;
              case "APPLICATIONPATH":
              case "APPV:APPLICATIONPATH":
                try { appPath = ReadElementContentToEndTag(xD); }
                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:AppPath.ApplicationPath ERR=" + ex.Message); }
                continue;
              case "PATHENVIRONMENTVARIABLEPREFIX":
              case "APPV:PATHENVIRONMENTVARIABLEPREFIX":
                try { pathEnvVar = ReadElementContentToEndTag(xD); }
                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:AppPath.PATHEnvironmentVariablePrefix ERR=" + ex.Message); }
                continue;
              case "APPLICATIONID":
              case "APPV:APPLICATIONID":
                try { appId = ReadElementContentToEndTag(xD); }
                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:AppPath.ApplicationId ERR=" + ex.Message); }
                continue;
            }
            Unknown4Debug(xD.Name);
            ManifestDebugToLog(11, "AppXManifest:AppPath Unknown element=" + xD.Name);
            break;
          case XmlNodeType.SignificantWhitespace: Unknown4DebugType(xD.NodeType.ToString()); break;
          case XmlNodeType.Attribute: continue;
          case XmlNodeType.Whitespace: continue;
          case XmlNodeType.EndElement: continue;
          default:
            Unknown4DebugType(xD.NodeType.ToString()); break;
        }
      }
      try
      {
        // An AppPath is added only when Name produced a non-empty value. For example, an AppPath
        // with ApplicationPath and ApplicationId but no Name adds nothing and logs nothing.
        if (name.Length > 0)
        {
          // The record is tagged as coming from the manifest, with RegistryDest.UNKNOWN as its
          // destination. A failure in the constructor or in AddNew is logged and the entry is
          // skipped.
          AppPath aPath = new AppPath(AppPathSource.AppVManifest, name, appPath, pathEnvVar, appId, canAcceptURL, saveURL, RegistryDest.UNKNOWN);
          manifest.extensions.ManifestAppPathList.AddNew(aPath);
        }
      }
      catch (Exception ex) { ManifestDebugToLog(11, "AppXManifest:AppPath ERR=" + ex.Message); }
    }
    /// <summary>
    /// Builds one Shortcut from its subtree and appends it to the shared
    /// manifest.extensions.ShortcutList, even when none of the field elements were found.
    /// </summary>
    private void ParseAShortcut(XmlReader xS)
    {
      AppVManifest.Shortcut shortcut = new AppVManifest.Shortcut();

      while (xS.Read())
      {
        switch (xS.NodeType)
        {
          case XmlNodeType.Element:
            switch (xS.Name.ToUpper())
            {
              case "EXTENSION": continue;
              case "APPV:EXTENSION": continue;
              case "SHORTCUT": continue;
              case "APPV:SHORTCUT": continue;
              case "FILE":
              case "APPV:FILE":
                // Each field is read in its own try, so a failure is logged, that field is left
                // unset and the rest of the shortcut is still read. A repeated element overwrites
                // the earlier value.
                try { shortcut.file = ReadElementContentToEndTag(xS); }
                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:Shortcut.File ERR=" + ex.Message); }
                continue;
              case "TARGET":
              case "APPV:TARGET":
                try { shortcut.target = ReadElementContentToEndTag(xS); }
                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:Shortcut.Target ERR=" + ex.Message); }
                continue;
              case "ICON":
              case "APPV:ICON":
                try { shortcut.icon = ReadElementContentToEndTag(xS); }
                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:Shortcut.Icon ERR=" + ex.Message); }
                continue;
              case "ARGUMENTS":
              case "APPV:ARGUMENTS":
                try { shortcut.arguments = ReadElementContentToEndTag(xS); }
                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:Shortcut.Arguments ERR=" + ex.Message); }
                continue;
              case "WORKINGDIRECTORY":
              case "APPV:WORKINGDIRECTORY":
                try { shortcut.workingdirectory = ReadElementContentToEndTag(xS); }
                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:Shortcut.WorkingDirectory ERR=" + ex.Message); }
                continue;
              case "DESCRIPTION":
              case "APPV:DESCRIPTION":
                try { shortcut.description = ReadElementContentToEndTag(xS); }
                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:Shortcut.Discription ERR=" + ex.Message); }
                continue;
              case "APPUSERMODELID":
              case "APPV:APPUSERMODELID":
                try { shortcut.appusermodelid = ReadElementContentToEndTag(xS); }
                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:Shortcut.AppUserModelId ERR=" + ex.Message); }
                continue;
              case "SHOWCOMMAND":
              case "APPV:SHOWCOMMAND":
                try { shortcut.showcommand = ReadElementContentToEndTag(xS); }
                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:Shortcut.AppUserModelId ERR=" + ex.Message); }
                continue;
              case "APPLICATIONID":
              case "APPV:APPLICATIONID":
                try { shortcut.applicationid = ReadElementContentToEndTag(xS); }
                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:Shortcut.ApplicationId ERR=" + ex.Message); }
                continue;
              case "HOTKEY":
              case "APPV:HOTKEY":
                try { shortcut.hotkey = ReadElementContentToEndTag(xS); }
                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:Shortcut.Hotkey ERR=" + ex.Message); }
                continue;
              case "APPUSERMODELEXCLUDEFROMSHOWINNEWINSTALL":
              case "APPV:APPUSERMODELEXCLUDEFROMSHOWINNEWINSTALL":
                try { shortcut.aumefsini = ReadElementContentToEndTag(xS); }
                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:Shortcut.ReallyLongName ERR=" + ex.Message); }
                continue;
            }
            Unknown4Debug(xS.Name);
            ManifestDebugToLog(11, "AppXManifest:Shortcut Unknown element=" + xS.Name);
            break;
          case XmlNodeType.SignificantWhitespace: Unknown4DebugType(xS.NodeType.ToString()); break;
          case XmlNodeType.Attribute: continue;
          case XmlNodeType.Whitespace: continue;
          case XmlNodeType.EndElement: continue;
          default:
            Unknown4DebugType(xS.NodeType.ToString()); break;
        }
      }
      // The list is created here if nothing has created it yet, so the append below works whether
      // or not the extensions object starts with one.
      if (manifest.extensions.ShortcutList == null) manifest.extensions.ShortcutList = new List<AppVManifest.Shortcut>();
      manifest.extensions.ShortcutList.Add(shortcut);
    }
    /// <summary>
    /// Each section sits in its own try, so a failure in x86, x64, ProgIds, TypeLibraries or AppIds
    /// is logged and the other sections are still read.
    /// </summary>
    private AppVManifest.ComObject ParseAComObject(XmlReader xC)
    {
      // Fields are filled as their sections appear. The x86 and x64 parsers write straight into
      // comO, while the three list sections are first read into a temporary list and then copied.
      AppVManifest.ComObject comO = new AppVManifest.ComObject();
      
      while (xC.Read())
      {
        switch (xC.NodeType)
        {
          case XmlNodeType.Element:
            switch (xC.Name.ToUpper())
            {
              case "EXTENSION": continue;
              case "APPV:EXTENSION": continue;
              case "COM": continue;
              case "APPV:COM": continue;
              case "X86":
              case "APPV:X86":
                try
                {
                  // The subtree keeps ParseAComX86 inside the X86 element, and the surrounding try
                  // means an error there is logged and the walk moves on to the next section.
                  ParseAComX86(xC.ReadSubtree(), comO);
                }
                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:COM.X86 ERR=" + ex.Message); }
                continue;
              case "X64":
              case "APPV:X64":
                try
                {
                  ParseAComX64(xC.ReadSubtree(), comO);
                }
                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:COM.X64 ERR=" + ex.Message); }
                continue;
              case "PROGIDS":
              case "APPV:PROGIDS":
                try
                {
                  // The whole list is returned before any item is copied, so a failure inside
                  // ParseComProgIds adds none of its ProgIds; the same holds for the type
                  // libraries and AppIds below.
                  List<AppVManifest.ComProgId> progIdList = ParseComProgIds(xC.ReadSubtree());
                  foreach (AppVManifest.ComProgId cpid in progIdList)
                  {
                    comO.ProgIdList.Add(cpid);
                  }
                }
                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:COM.ProgIds ERR=" + ex.Message); }
                continue;
              case "TYPELIBRARIES":
              case "APPV:TYPELIBRARIES":
                try
                {
                  List<AppVManifest.ComTypeLibrary> cTypeLibList = ParseATypeLibraries(xC.ReadSubtree());
                  // If TypeLibraries is still null and the parsed list is empty, it is left null.
                  // The foreach then runs zero times, so the null list is never dereferenced.
                  if (cTypeLibList.Count > 0 && comO.TypeLibraries == null) comO.TypeLibraries = new List<AppVManifest.ComTypeLibrary>();
                  foreach (AppVManifest.ComTypeLibrary cTypeLib in cTypeLibList)
                  {
                    comO.TypeLibraries.Add(cTypeLib);
                  }
                }
                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:COM.TypeLibraries ERR=" + ex.Message); }
                continue;
              case "APPIDS":
              case "APPV:APPIDS":
                try
                {
                  List<AppVManifest.ComAppId> comAppIdList = ParseComAppIds(xC.ReadSubtree());
                  foreach (AppVManifest.ComAppId comAppID in comAppIdList)
                  {
                    comO.AppIdList.Add(comAppID);
                  }
                }
                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:COM.AppIds ERR=" + ex.Message); }
                continue;
            }
            Unknown4Debug(xC.Name);
            ManifestDebugToLog(11, "AppXManifest:COM Unknown element=" + xC.Name);
            break;
          case XmlNodeType.SignificantWhitespace: Unknown4DebugType(xC.NodeType.ToString()); break;
          case XmlNodeType.Attribute: continue;
          case XmlNodeType.Whitespace: continue;
          case XmlNodeType.EndElement: continue;
          default:
            Unknown4DebugType(xC.NodeType.ToString()); break;
        }
      }
      // The object is returned even when the subtree held no known section, so callers such as
      // ParseThisBHO always receive a non-null ComObject.
      return comO;
    }
  } // end of class AppXManifest
} //end of namespace LookAtAppVFile
