/*
 * Turns App-V manifest XML into plain objects by walking it forward-only with XmlReader. Each
 * Parse method in AppXManifest owns one element: it reads that element's children, stores the text
 * of known children as strings, and hands nested sections such as RegistrationCommands,
 * ShellCommands, ShellCommand and DdeExec to another Parse method through ReadSubtree. Element
 * names match with or without the APPV: prefix, and a failure in one child is logged so that
 * parsing carries on with its siblings. FileSystemMetadata reads a separate metadata stream in its
 * constructor, keeping the root attributes and counting directory entries. The other two classes
 * only hold data.
 */
namespace LookAtAppVFile
{
    using AppVManifest;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Threading;
    using System.Xml;

    public partial class AppXManifest
    {
        /// <summary>
        /// Expects a reader limited to one InstallationInformation element, as from ReadSubtree.
        /// The first Read lands on the wrapper element itself, which is skipped, and every later
        /// Element node is one of its descendants. The object is created up front, so the caller
        /// always gets an instance back; any child that is missing or fails to parse leaves its
        /// field at the default.
        /// </summary>
        private ScInstallationInformation ParseScEInstallationInformation(XmlReader xE)
        {
            ScInstallationInformation _ScInstallationInformation = new ScInstallationInformation();
            // The loop ends when Read returns false. With a subtree reader that happens at the
            // close of the wrapper element, so sibling elements of the caller are never consumed
            // here.
            while (xE.Read())
            {
                switch (xE.NodeType)
                {
                    case XmlNodeType.Element:
                        // Name is the qualified name, so a prefix is kept and case is folded. For
                        // example, "appv:IconsVisible" becomes "APPV:ICONSVISIBLE" and matches.
                        // "IconsVisible" with no prefix matches the unprefixed label. Any other
                        // prefix, such as "x:IconsVisible", falls through to default.
                        switch (xE.Name.ToUpper())
                        {
                            // Skips the wrapper element itself, which the subtree reader returns
                            // on its first Read, so it is not reported as unknown.
                            case "INSTALLATIONINFORMATION":
                            case "APPV:INSTALLATIONINFORMATION":
                                break;
                                    
                            case "REGISTRATIONCOMMANDS":
                            case "APPV:REGISTRATIONCOMMANDS":
                                // The nested parser gets its own subtree reader. Its loop
                                // therefore stops at the close of RegistrationCommands, and that
                                // loop, not this one, handles the inner elements. If it throws,
                                // the message is logged at level 10, RegistrationCommands stays
                                // unset, and this loop goes on with the next node.
                                try
                                {
                                    _ScInstallationInformation.RegistrationCommands = ParseScEMailInsInfoRegCmds(xE.ReadSubtree());
                                }
                                catch (Exception ex)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:SoftwareClient.InsInfo.RegCmds ERR=" + ex.Message);
                                }
                                break;
                                
                            case "ICONSVISIBLE":
                            case "APPV:ICONSVISIBLE":
                                try
                                {
                                    // ReadElementContentToEndTag leaves the reader on the
                                    // element's end tag, so the loop's Read() moves on to the
                                    // following node.
                                    _ScInstallationInformation.iconvisible = ReadElementContentToEndTag(xE);
                                }
                                catch (Exception ex)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:SoftwareClient.Email.InsInfo.IconVisible ERR=" + ex.Message);
                                }
                                break;
                                
                               
                            case "OEMSETTINGS":
                            case "APPV:OEMSETTINGS":
                                try
                                {
                                    _ScInstallationInformation.oemsettings = ReadElementContentToEndTag(xE);
                                }
                                catch (Exception ex)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:SoftwareClient.Email.InsInfo.OemSettings ERR=" + ex.Message);
                                }
                                break;
                                
                            // An unknown element is only recorded, not skipped. The next Read goes
                            // into its children. Each child element is then matched against the
                            // same cases, and its text nodes reach the node-type default below.
                            default:
                                Unknown4Debug(xE.Name);
                                ManifestDebugToLog(11, "AppXManifest:SoftwareClients.Email.InsInfo Unknown element=" + xE.Name);
                                break;
                        }
                        // After the inner switch, continue and break both lead to the next Read,
                        // because nothing follows the outer switch in the loop body.
                        continue;

                    case XmlNodeType.Attribute:
                    case XmlNodeType.Whitespace:
                    case XmlNodeType.EndElement:
                        continue;
                        
                    // Text, comments, CDATA and any other node type not listed above are passed by
                    // type name, such as "Text", to Unknown4DebugType. They do not stop the loop.
                    case XmlNodeType.SignificantWhitespace:
                    default:
                        Unknown4DebugType(xE.NodeType.ToString());
                        break;
                }
            }
            // Fields whose elements did not appear keep whatever ScInstallationInformation's
            // constructor gave them.
            return _ScInstallationInformation;
        }
       
        /// <summary>
        /// Called from the RegistrationCommands case above with a subtree reader. It collects the
        /// ReInstall, HideIcons and ShowIcons text into one ScRegistrationCommands. If a child
        /// appears twice, the later value overwrites the earlier one, because each case assigns
        /// without checking.
        /// </summary>
        private ScRegistrationCommands ParseScEMailInsInfoRegCmds(XmlReader xE)
        {
            ScRegistrationCommands _ScRegistrationCommands = new ScRegistrationCommands();
            while (xE.Read())
            {
                switch (xE.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xE.Name.ToUpper())
                        {
                            // Skips the wrapper element returned by the subtree reader's first
                            // Read.
                            case "REGISTRATIONCOMMANDS":
                            case "APPV:REGISTRATIONCOMMANDS":
                                break;

                            case "REINSTALL":
                            case "APPV:REINSTALL":
                                try
                                {
                                    _ScRegistrationCommands.reinstall = ReadElementContentToEndTag(xE);
                                }
                                catch (Exception ex)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:SoftwareClient.Rc.ReInstall ERR=" + ex.Message);
                                }
                                break;
                                
                            case "HIDEICONS":
                            case "APPV:HIDEICONS":
                                try
                                {
                                    _ScRegistrationCommands.hideicons = ReadElementContentToEndTag(xE);
                                }
                                catch (Exception ex)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:SoftwareClient.Rc.HideIcons ERR=" + ex.Message);
                                }
                                break;
                                
                            case "SHOWICONS":
                            case "APPV:SHOWICONS":
                                try
                                {
                                    _ScRegistrationCommands.showicons = ReadElementContentToEndTag(xE);
                                }
                                catch (Exception ex)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:SoftwareClient.Rc.ShowIcons ERR=" + ex.Message);
                                }
                                break;
                                
                            // Unknown children are logged at level 11, while a known child that
                            // throws is logged at level 10. The same split holds in every parser
                            // here.
                            default:
                                Unknown4Debug(xE.Name);
                                ManifestDebugToLog(11, "AppXManifest:SoctwareClients.RC Unknown element=" + xE.Name);
                                break;
                        }
                        continue;

                    case XmlNodeType.Attribute:
                    case XmlNodeType.Whitespace:
                    case XmlNodeType.EndElement:
                        continue;
                        
                    case XmlNodeType.SignificantWhitespace:
                    default:
                        Unknown4DebugType(xE.NodeType.ToString());
                        break;
                }
            }
            return _ScRegistrationCommands;
        }
       
        /// <summary>
        /// Fills ScShellCommands from ApplicationId and Open children. In this code it is reached
        /// from the MailToProtocol ShellCommands case, not from the list-building parser further
        /// down.
        /// </summary>
        private ScShellCommands ParseScEShellCommands(XmlReader xE)
        {
            ScShellCommands _ScShellCommands = new ScShellCommands();
            while (xE.Read())
            {
                switch (xE.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xE.Name.ToUpper())
                        {
                            case "SHELLCOMMANDS":
                            case "APPV:SHELLCOMMANDS":
                                break;
                                
                            // Each value is read with ReadElementContentToEndTag. That leaves the
                            // reader on the end tag, so the next Read moves on to the following
                            // sibling.
                            case "APPLICATIONID":
                            case "APPV:APPLICATIONID":
                                try
                                {
                                    _ScShellCommands.ApplicationId = ReadElementContentToEndTag(xE);
                                }
                                catch (Exception ex)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:SoftwareClient.Sc.ApplicationId ERR=" + ex.Message);
                                }
                                break;
                                
                            case "OPEN":
                            case "APPV:OPEN":
                                try
                                {
                                    _ScShellCommands.Open = ReadElementContentToEndTag(xE);
                                }
                                catch (Exception ex)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:SoftwareClient.Sc.Open ERR=" + ex.Message);
                                }
                                break;
                                
                            default:
                                Unknown4Debug(xE.Name);
                                ManifestDebugToLog(11, "AppXManifest:SoftwareClients.Sc.ApplicationId Unknown element=" + xE.Name);
                                break;
                        }
                        continue;
                        
                    case XmlNodeType.Attribute:
                    case XmlNodeType.Whitespace:
                    case XmlNodeType.EndElement:
                        continue;
                        
                    case XmlNodeType.SignificantWhitespace:
                    default:
                        Unknown4DebugType(xE.NodeType.ToString());
                        break;
                }
            }
            return _ScShellCommands;
        }
        
        /// <summary>
        /// Reads a MailToProtocol block. It stores three plain text children and one nested
        /// ShellCommands section, and returns the object even if every child fails.
        /// </summary>
        private ScMailToProtocol ParseScEMailToProtocol(XmlReader xE)
        {
            ScMailToProtocol _ScMailToProtocol = new ScMailToProtocol();
            while (xE.Read())
            {
                switch (xE.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xE.Name.ToUpper())
                        {
                            case "MAILTOPROTOCOL":
                            case "APPV:MAILTOPROTOCOL":
                                break;

                            case "DESCRIPTION":
                            case "APPV:DESCRIPTION":
                                try
                                {
                                    _ScMailToProtocol.description = ReadElementContentToEndTag(xE);
                                }
                                catch (Exception ex)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:SoftwareClient.Mt.Description ERR=" + ex.Message);
                                }
                                break;
                                
                            case "EDITFLAGS":
                            case "APPV:EDITFLAGS":
                                try
                                {
                                    _ScMailToProtocol.editflags = ReadElementContentToEndTag(xE);
                                }
                                catch (Exception ex)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:SoftwareClient.Mt.EditFlags ERR=" + ex.Message);
                                }
                                break;
                                
                            case "DEFAULTICON":
                            case "APPV:DEFAULTICON":
                                try
                                {
                                    _ScMailToProtocol.defaulticon = ReadElementContentToEndTag(xE);
                                }
                                catch (Exception ex)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:SoftwareClient.Mt.DefaultIcons ERR=" + ex.Message);
                                }
                                break;
                                
                            // This ShellCommands section is parsed as the ApplicationId/Open form
                            // by ParseScEShellCommands, not as the DefaultCommand/ShellCommand
                            // list form. Which shape applies depends on which parser reaches the
                            // element.
                            case "SHELLCOMMANDS":
                            case "APPV:SHELLCOMMANDS":
                                try
                                {
                                    _ScMailToProtocol.shellcommands = ParseScEShellCommands(xE.ReadSubtree());
                                }
                                catch (Exception ex)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:SoftwareClient.Mt.DefaultIcons ERR=" + ex.Message);
                                }
                                break;
                                
                            default:
                                Unknown4Debug(xE.Name);
                                ManifestDebugToLog(11, "AppXManifest:SoftwareClients.Mt Unknown element=" + xE.Name);
                                break;
                        }
                        continue;

                    case XmlNodeType.Attribute:
                    case XmlNodeType.Whitespace:
                    case XmlNodeType.EndElement:
                        continue;
                        
                    case XmlNodeType.SignificantWhitespace:
                    default:
                        Unknown4DebugType(xE.NodeType.ToString());
                        break;
                }
            }
            return _ScMailToProtocol;
        }
      
        /// <summary>
        /// Reads the list form of ShellCommands: one optional DefaultCommand string and any number
        /// of ShellCommand children. Each ShellCommand child is parsed on its own subtree by
        /// ParseAnShellCommandFtaStyle.
        /// </summary>
        private ShellCommandsFtaStyle ParseShellCommandsFtaStyle(XmlReader xS)
        {
            ShellCommandsFtaStyle _ShellCommandsFtaStyle = new ShellCommandsFtaStyle();
            // Unlike its siblings, this loop lists no Attribute case. Such a node type would reach
            // the default branch here.
            while (xS.Read())
            {
                switch (xS.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xS.Name.ToUpper())
                        {
                            case "SHELLCOMMANDS":
                            case "APPV:SHELLCOMMANDS":
                                break;
                                
                            case "DEFAULTCOMMAND":
                            case "APPV:DEFAULTCOMMAND":
                                try
                                {
                                    _ShellCommandsFtaStyle.DefaultCommand = ReadElementContentToEndTag(xS);
                                }
                                catch (Exception ex)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:ShellCommand.DefaultCommand ERR=" + ex.Message);
                                }
                                break;
                                
                            case "SHELLCOMMAND":
                            case "APPV:SHELLCOMMAND":
                                try
                                {
                                    // The list is created lazily, so shellcommands stays null when
                                    // no ShellCommand child is present. Callers must tell null
                                    // apart from an empty list.
                                    if (_ShellCommandsFtaStyle.shellcommands == null)
                                    {
                                        _ShellCommandsFtaStyle.shellcommands = new List<ShellCommandFtaStyle>();
                                    }
                                    // Items are appended in document order, so two ShellCommand
                                    // children give a list of two, with the first one first. If
                                    // parsing one throws, the list has already been created but
                                    // nothing is added for that element.
                                    ShellCommandFtaStyle item = ParseAnShellCommandFtaStyle(xS.ReadSubtree());
                                    _ShellCommandsFtaStyle.shellcommands.Add(item);
                                }
                                catch (Exception ex)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:ShellCommand ERR=" + ex.Message);
                                }
                                break;
                                
                            default:
                                Unknown4Debug(xS.Name);
                                ManifestDebugToLog(11, "AppXManifest:ShellCommands Unknown element=" + xS.Name);
                                break;
                        }
                        continue;

                    case XmlNodeType.Whitespace:
                    case XmlNodeType.EndElement:
                        continue;

                    case XmlNodeType.SignificantWhitespace:
                    default:
                        Unknown4DebugType(xS.NodeType.ToString());
                        break;
                }
            }
            return _ShellCommandsFtaStyle;
        }
       
        /// <summary>
        /// Reads one ShellCommand element into a ShellCommandFtaStyle. Five children are text
        /// fields, and DdeExec is a nested section handed to ParseADdeExec on its own subtree.
        /// </summary>
        private ShellCommandFtaStyle ParseAnShellCommandFtaStyle(XmlReader xS)
        {
            ShellCommandFtaStyle _ShellCommandFtaStyle = new ShellCommandFtaStyle();
            while (xS.Read())
            {
                switch (xS.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xS.Name.ToUpper())
                        {
                            // Skips the ShellCommand wrapper that the subtree reader returns
                            // first. It also means a ShellCommand nested inside this one would be
                            // passed over silently rather than reported as unknown.
                            case "SHELLCOMMAND":
                            case "APPV:SHELLCOMMAND":
                                break;
                               
                            case "APPLICATIONID":
                            case "APPV:APPLICATIONID":
                                try
                                {
                                    _ShellCommandFtaStyle.applicationid = ReadElementContentToEndTag(xS);
                                }
                                catch (Exception ex)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:Shellcommand.ApplciationId ERR=" + ex.Message);
                                }
                                break;
                                
                            case "NAME":
                            case "APPV:NAME":
                                try
                                {
                                    _ShellCommandFtaStyle.name = ReadElementContentToEndTag(xS);
                                }
                                catch (Exception ex)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:Shellcommand.Name ERR=" + ex.Message);
                                }
                                break;
                                
                            case "FRIENDLYNAME":
                            case "APPV:FRIENDLYNAME":
                                try
                                {
                                    _ShellCommandFtaStyle.friendlyname = ReadElementContentToEndTag(xS);
                                }
                                catch (Exception ex)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:Shellcommand.FriendlyName ERR=" + ex.Message);
                                }
                                break;

                            case "COMMANDLINE":
                            case "APPV:COMMANDLINE":
                                try
                                {
                                    _ShellCommandFtaStyle.commandline = ReadElementContentToEndTag(xS);
                                }
                                catch (Exception ex)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:Shellcommand.Commandline ERR=" + ex.Message);
                                }
                                break;

                            case "DDEEXEC":
                            case "APPV:DDEEXEC":
                                // A failure inside the DdeExec section leaves DdeExec unset but
                                // keeps every text field already read for this command.
                                try
                                {
                                    _ShellCommandFtaStyle.DdeExec = ParseADdeExec(xS.ReadSubtree());
                                }
                                catch (Exception ex)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:Shellcommand.DdeExec ERR=" + ex.Message);
                                }
                                break;

                            case "EXTENDED":
                            case "APPV:EXTENDED":
                                try
                                {
                                    _ShellCommandFtaStyle.extended = ReadElementContentToEndTag(xS);
                                }
                                catch (Exception ex)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:Shellcommand.Extended ERR=" + ex.Message);
                                }
                                break;

                            default:
                                Unknown4Debug(xS.Name);
                                ManifestDebugToLog(11, "AppXManifest:ShellCommand Unknown element=" + xS.Name);
                                break;
                        }
                        continue;
                        
                    case XmlNodeType.Attribute:
                    case XmlNodeType.Whitespace:
                    case XmlNodeType.EndElement:
                        continue;
                        
                    case XmlNodeType.SignificantWhitespace:
                    default:
                        Unknown4DebugType(xS.NodeType.ToString());
                        break;
                }
            }
            return _ShellCommandFtaStyle;
        }
        
        /// <summary>
        /// Reads a DdeExec section into five text fields: Application, Topic, DdeCommand, IfExec
        /// and NoActivateHandler. It is the deepest level of the ShellCommand chain and calls no
        /// other parser.
        /// </summary>
        private DdeExec ParseADdeExec(XmlReader xD)
        {
            DdeExec _DdeExec = new DdeExec();
            while (xD.Read())
            {
                switch (xD.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xD.Name.ToUpper())
                        {
                            // First node from the subtree reader: the DdeExec wrapper, skipped so
                            // that it is not logged as unknown.
                            case "DDEEXEC":
                            case "APPV:DDEEXEC":
                                break;

                            case "APPLICATION":
                            case "APPV:APPLICATION":
                                try
                                {
                                    _DdeExec.application = ReadElementContentToEndTag(xD);
                                }
                                catch (Exception ex)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:Shellcommand.DdeExec.Applciation ERR=" + ex.Message);
                                }
                                break;
                                
                            case "TOPIC":
                            case "APPV:TOPIC":
                                try
                                {
                                    _DdeExec.topic = ReadElementContentToEndTag(xD);
                                }
                                catch (Exception ex)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:Shellcommand.DdeExec.topic ERR=" + ex.Message);
                                }
                                break;

                            case "DDECOMMAND":
                            case "APPV:DDECOMMAND":
                                try
                                {
                                    _DdeExec.ddecommand = ReadElementContentToEndTag(xD);
                                }
                                catch (Exception ex)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:Shellcommand.DdeExec.ddecommand ERR=" + ex.Message);
                                }
                                break;

                            case "IFEXEC":
                            case "APPV:IFEXEC":
                                try
                                {
                                    _DdeExec.ifexec = ReadElementContentToEndTag(xD);
                                }
                                catch (Exception ex)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:Shellcommand.DdeExec.IfExec ERR=" + ex.Message);
                                }
                                break;
                                
                            case "NOACTIVATEHANDLER":
                            case "APPV:NOACTIVATEHANDLER":
                                try
                                {
                                    _DdeExec.noactivatehandler = ReadElementContentToEndTag(xD);
                                }
                                catch (Exception ex)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:Shellcommand.DdeExec.NoActivateHangler ERR=" + ex.Message);
                                }
                                break;
                                
                            // As in the other parsers, an unknown element's children are still
                            // visited by this loop. A known name such as Topic inside an unknown
                            // wrapper is therefore still stored.
                            default:
                                Unknown4Debug(xD.Name);
                                ManifestDebugToLog(11, "AppXManifest:ShellCommand.DdeExec Unknown element=" + xD.Name);
                                break;
                        }
                        continue;

                    case XmlNodeType.Attribute:
                    case XmlNodeType.Whitespace:
                    case XmlNodeType.EndElement:
                        continue;

                    case XmlNodeType.SignificantWhitespace:
                    default:
                        Unknown4DebugType(xD.NodeType.ToString());
                        break;
                }
            }
            return _DdeExec;
        }
    }

    /// <summary>
    /// Flat holder for asset intelligence values, all kept as strings. Every field starts as an
    /// empty string rather than null, so it can be read or concatenated before anything is
    /// assigned.
    /// </summary>
    public class AssetIntelligenceProperties
    {
        public string SoftwareCode = "";
        public string ProductName = "";
        public string ProductVersion = "";
        public string Publisher = "";
        public string ProductID = "";
        public string Language = "";
        public string ChannelCode = "";
        public string InstallDate = "";
        public string RegisteredUser = "";
        public string InstalledLocation = "";
        public string CM_DSLID = "";
        public string VersionMajor = "";
        public string VersionMinor = "";
        public string ServicePack = "";
        public string UpgradeCode = "";
        public string OsComponent = "";
    }
    
    /// <summary>
    /// Gathers a summary of a file-system metadata XML stream as soon as it is constructed. It
    /// keeps the root path attributes and counts the entries under the empty and opaque directory
    /// sections.
    /// </summary>
    class FileSystemMetadata
    {
        /// <summary>
        /// Counts start at zero and are only added to. Each Entry element found under a matching
        /// section raises the count by one.
        /// </summary>
        public int Opaque_Count = 0;
        public int Empty_Count = 0;
        /// <summary>
        /// These start empty and are replaced only when a FileSystem element with attributes is
        /// met.
        /// </summary>
        public string PVAD_Long = "";
        public string PVAD_Short = "";

        /// <summary>
        /// Unlike the manifest parsers, names here match only without a prefix, with case folded by
        /// ToUpper. Elements not listed are ignored without logging, and their children are still
        /// visited by the loop.
        /// </summary>
        public FileSystemMetadata(Stream fs)
        {
            // Every exception, including malformed XML, is swallowed. The object then keeps
            // whatever it had gathered before the failure. For example, if the stream breaks after
            // two Entry elements in EmptyDirectories, Empty_Count stays 2.
            try
            {
                // Default reader settings do not close the input when the reader is disposed, so
                // the stream stays owned by the caller.
                using (XmlReader xR = XmlReader.Create(fs))
                {
                    while (xR.Read())
                    {
                        switch (xR.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (xR.Name.ToUpper())
                                {
                                    case "METADATA":
                                        break;

                                    // GetAttribute returns null for a missing attribute. A
                                    // FileSystem element that has only Root therefore sets
                                    // PVAD_Short to null rather than keeping the empty string.
                                    case "FILESYSTEM":
                                        if (xR.HasAttributes)
                                        {
                                            PVAD_Long = xR.GetAttribute("Root");
                                            PVAD_Short = xR.GetAttribute("Short");
                                        }
                                        break;

                                    // Each directory section is counted on its own subtree reader,
                                    // so the counting loop stops at the section's close and the
                                    // outer loop resumes after it.
                                    case "EMPTYDIRECTORIES":
                                        Process_EmptyDirectories(xR.ReadSubtree());
                                        break;

                                    case "OPAQUEDIRECTORIES":
                                        Process_OpaqueDirectories(xR.ReadSubtree());
                                        break;
                                }
                                break;

                            // These node types need no action. They are listed so that the switch
                            // names what passes through, and the loop simply reads on.
                            case XmlNodeType.Attribute:
                            case XmlNodeType.Text:
                            case XmlNodeType.CDATA:
                            case XmlNodeType.EntityReference:
                            case XmlNodeType.Entity:
                            case XmlNodeType.ProcessingInstruction:
                            case XmlNodeType.Whitespace:
                            case XmlNodeType.SignificantWhitespace:
                            case XmlNodeType.EndElement:
                            case XmlNodeType.EndEntity:
                            case XmlNodeType.XmlDeclaration:
                                break;
                        }
                        
                    }
                }
            }
            catch
            { 
            }
          
        }

        /// <summary>
        /// Counts Entry elements anywhere in the subtree, at any depth, because every Element node
        /// is checked. The count adds to the existing value, so two EmptyDirectories sections with
        /// 3 and 2 entries leave Empty_Count at 5.
        /// </summary>
        private void Process_EmptyDirectories(XmlReader xR)
        {
            while (xR.Read())
            {
                switch (xR.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xR.Name.ToUpper())
                        {
                            case "EMPTYDIRECTORIES":
                                break;

                            // Only the element is counted. Its attributes and content are not
                            // read.
                            case "ENTRY":
                                Empty_Count += 1;
                                break;
                        }
                        break;

                    case XmlNodeType.Attribute:
                    case XmlNodeType.Whitespace:
                    case XmlNodeType.SignificantWhitespace:
                    case XmlNodeType.EndElement:
                        break;
                }
            }
        }

        /// <summary>
        /// Same counting as Process_EmptyDirectories, applied to the OpaqueDirectories section and
        /// stored in Opaque_Count.
        /// </summary>
        private void Process_OpaqueDirectories(XmlReader xR)
        {
            while (xR.Read())
            {
                switch (xR.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xR.Name.ToUpper())
                        {
                            case "OPAQUEDIRECTORIES":
                                break;

                            // An Entry outside an OpaqueDirectories or EmptyDirectories subtree is
                            // never counted, because the outer loop in the constructor has no
                            // Entry case.
                            case "ENTRY":
                                Opaque_Count += 1;
                                break;
                        }
                        break;

                    case XmlNodeType.Attribute:
                    case XmlNodeType.Whitespace:
                    case XmlNodeType.SignificantWhitespace:
                    case XmlNodeType.EndElement:
                        break;
                }
            }
        }
    }
    
    /// <summary>
    /// Plain property bag with no logic of its own. The string properties start as null, not as
    /// empty strings, unlike the fields of AssetIntelligenceProperties.
    /// </summary>
    public class ImportantCollection
    {
        public string Name { get; set; }

        public long CompressedSize { get; set; }

        public long UncompressedSize { get; set; }

        public string Comment { get; set; }

        public int Atts { get; set; }

        public int Flags { get; set; }

        public string ExtraData { get; set; }

        public bool IsDirectory { get; set; }

        public bool IsFile { get; set; }

        public int Version { get; set; }

        public int VersionMadeBy { get; set; }

        public long ZipFileIndex { get; set; }
    }
}
