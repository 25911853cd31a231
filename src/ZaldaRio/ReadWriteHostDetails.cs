/*
 * Keeps each web user's saved host credentials in HostDescriptions.xml and per-host remember keys
 * in HostDescRM.xml. Both files have a CalvaBex root with one child element per user, named from
 * the Base64 of the user name after XmlConvert.EncodeName. The Add and Delete methods read the
 * current user's HostDesc entries and rebuild them as pipe-separated strings such as "host|key" or
 * "host|user|pass". They hand that list to the matching Write method, where the number of split
 * fields decides which attributes are written. Credentials go through AesHostKeyEncrypt before
 * storage, and ReadHostDescriptionsXML reverses this with AesHostKeyDecrypt into a dictionary.
 * Add, Read and Delete hold _lockObject; the Write methods take no lock and run inside it when
 * called from Add or Delete.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace ZaldaRio
{
    /// <summary>
    /// Static-only class: apart from the shared lock, all state lives in the XML and INI files,
    /// which are read again on every call.
    /// </summary>
    public class ReadWriteHostDetails
    {
        /// <summary>
        /// Lock shared by the Add, Read and Delete methods, so one read-modify-write of the XML
        /// files finishes before another starts. The Write methods do not take it, so a direct call
        /// to them from elsewhere is not serialized with these.
        /// </summary>
        public static readonly object _lockObject = new object();
        /// <summary>
        /// Same merge as AddToHostDescriptionXML, with these differences: the folder comes from
        /// Path.INI, the user element is found from userTopicID alone, only HostDesc nodes with
        /// three or more attributes are considered, and the password is encrypted as given. The
        /// other hosts keep their stored values, and the list goes to WriteHostDescriptionsXML with
        /// "modifyUser".
        /// </summary>
        public static void AddToHostDescriptionXML_Old(string HostDes, string Password, string WinUser, string WinPass)
        {
            lock (_lockObject)
            {
                var configSettingsKey = new RPCWebOpener.IniFile("RPCSettings.ini");
                List<string> HostDesc = new List<string>();
                try
                {
                    XmlDocument XMLDoc = new XmlDocument();
                    configSettingsKey = new RPCWebOpener.IniFile("RPCSettings.ini");
                    var pathIni = new RPCWebOpener.IniFile("Path.INI");
                    string datasPath = pathIni.Read("path", "Path");
                    RPCWebOpener.Log.WriteErrorLog("data path: " + datasPath.ToString());
                    RPCWebOpener.Log.WriteErrorLog("xml path : " + datasPath.ToString() + "\\HostDescriptions.xml");
                    // datasPath is joined to the file name with no separator, so the Path.INI
                    // value must end in one for this check and the Load below to find the file.
                    if (File.Exists(datasPath + "HostDescriptions.xml"))
                    {
                        RPCWebOpener.Log.WriteErrorLog("File exists");
                        XMLDoc.Load(datasPath + "HostDescriptions.xml");
                        RPCWebOpener.Log.WriteErrorLog("xml path : " + datasPath.ToString() + "\\HostDescriptions.xml");
                        XmlNodeList node1 = XMLDoc.SelectNodes("/CalvaBex");
                        XmlNode calvaBexNode = node1[0];
                        string username = configSettingsKey.Read("userTopicID", "WebLauncher");
                        // Same element-name derivation as AddToHostDescriptionXML, but taken from
                        // userTopicID in RPCSettings.ini only, with no App.WebLoggedinUser lookup.
                        string userbyte = Convert.ToBase64String(Encoding.UTF8.GetBytes(username));
                        userbyte = System.Xml.XmlConvert.EncodeName(userbyte);
                        XmlNode usernode = calvaBexNode.SelectSingleNode(userbyte);
                        
                        RPCWebOpener.Log.WriteErrorLog("User : " + username.ToString());
                        RPCWebOpener.Log.WriteErrorLog("ConvertedUsername : " + userbyte.ToString());
                        bool IsHostinXML = false;

                        // A missing user element, or one with no children, leaves the list empty
                        // here, and the requested host is then added below as a new entry.
                        if (usernode != null && usernode.HasChildNodes)
                        {
                            foreach (XmlNode n in usernode.ChildNodes)
                            {
                                // A key entry has Hostname, Hostkey and IsEnabled, and a Windows
                                // entry has four or five attributes. Nodes with fewer stay out of
                                // the list, which leaves them untouched in the file, because the
                                // write only replaces hosts that are listed.
                                if (n.Attributes.Count >= 3)
                                {
                                    string details = string.Empty;
                                    //same host
                                    if (HostDes.Trim() == n.Attributes.GetNamedItem("Hostname").Value.Trim())
                                    {
                                        if (!string.IsNullOrEmpty(Password))
                                        {
                                            // Encrypted as given here, whereas
                                            // AddToHostDescriptionXML first passes the password
                                            // through Utilities.ConvertToBase64ForPK, and
                                            // ReadHostDescriptionsXML undoes that extra step when
                                            // decoding.
                                            string enc_Password = AesHostKeyEncrypt(Password);
                                            details = HostDes.Trim() + "|" + enc_Password;
                                        }
                                        else if (!string.IsNullOrEmpty(WinUser) && !string.IsNullOrEmpty(WinPass))
                                        {

                                            string enc_winuser = AesHostKeyEncrypt(WinUser);
                                            string enc_winpass = AesHostKeyEncrypt(WinPass);

                                            // The double pipe leaves an empty second field, so the
                                            // split gives four parts and the write stores an empty
                                            // Hostkey beside the encrypted Windows pair.
                                            details = HostDes.Trim() + "||" + enc_winuser + "|" + enc_winpass;
                                        }
                                        else
                                        {
                                            string enc_Password = string.Empty;
                                            // A known host with no credential becomes "host|", two
                                            // fields, so it is rewritten with an empty Hostkey and
                                            // without any Windows attributes.
                                            details = HostDes.Trim() + "|" + enc_Password;
                                        }
                                        IsHostinXML = true;
                                    }
                                    //Password
                                    else if (n.Attributes.Count == 3 && !string.IsNullOrEmpty(n.Attributes.GetNamedItem("Hostkey").Value.Trim()))
                                    {
                                        // Another host's key is copied already encrypted, so
                                        // rewriting that host does not encrypt its value a second
                                        // time.
                                        details = n.Attributes.GetNamedItem("Hostname").Value.Trim() + "|"
                                            + n.Attributes.GetNamedItem("Hostkey").Value.Trim();
                                    }
                                    //win user pass
                                    else if (n.Attributes.Count > 3)
                                    {
                                        // If either Windows value is non-empty the entry is kept
                                        // as host|user|pass, a three-field form that drops any
                                        // Hostkey the node had.
                                        if (!string.IsNullOrEmpty(n.Attributes.GetNamedItem("Hostwinuser").Value.Trim())
                                            || !string.IsNullOrEmpty(n.Attributes.GetNamedItem("Hostwinpass").Value.Trim()))
                                        {
                                            details = n.Attributes.GetNamedItem("Hostname").Value.Trim() + "|"
                                                + n.Attributes.GetNamedItem("Hostwinuser").Value.Trim() + "|"
                                                + n.Attributes.GetNamedItem("Hostwinpass").Value.Trim();
                                        }
                                    }
                                    // Other hosts whose stored values are all empty give no
                                    // details and are left out of the list.
                                    if (!string.IsNullOrEmpty(details))
                                    {
                                        HostDesc.Add(details);
                                    }
                                }
                            }
                        }
                        // The host was not found, so it is appended. Unlike the known-host case,
                        // the Windows form here uses a single pipe, which gives three fields and
                        // no Hostkey attribute.
                        if (!IsHostinXML)
                        {
                            if (!string.IsNullOrEmpty(Password))
                            {
                                string enc_Password = AesHostKeyEncrypt(Password);
                                HostDesc.Add(HostDes.Trim() + "|" + enc_Password);
                            }
                            else if (!string.IsNullOrEmpty(WinUser) && !string.IsNullOrEmpty(WinPass))
                            {

                                string enc_winuser = AesHostKeyEncrypt(WinUser);
                                string enc_winpass = AesHostKeyEncrypt(WinPass);

                                HostDesc.Add(HostDes.Trim() + "|" + enc_winuser + "|" + enc_winpass);
                            }
                            else
                            {
                                // With neither credential, "host||" still splits into three
                                // fields, so the new host gets empty Hostwinuser and Hostwinpass
                                // attributes.
                                string enc_winuser = string.Empty;
                                string enc_winpass = string.Empty;

                                HostDesc.Add(HostDes.Trim() + "|" + enc_winuser + "|" + enc_winpass);
                            }
                        }
                    }
                    else
                    {
                        // Without the file, the list holds only the requested host, and the write
                        // creates the file.
                        RPCWebOpener.Log.WriteErrorLog("File doesn't exists");
                        if (!string.IsNullOrEmpty(Password))
                        {
                            string enc_Password = AesHostKeyEncrypt(Password);
                            HostDesc.Add(HostDes.Trim() + "|" + enc_Password);
                        }
                        else if (!string.IsNullOrEmpty(WinUser) && !string.IsNullOrEmpty(WinPass))
                        {

                            string enc_winuser = AesHostKeyEncrypt(WinUser);
                            string enc_winpass = AesHostKeyEncrypt(WinPass);

                            HostDesc.Add(HostDes.Trim() + "|" + enc_winuser + "|" + enc_winpass);
                        }
                        else
                        {
                            string enc_winuser = string.Empty;
                            string enc_winpass = string.Empty;

                            HostDesc.Add(HostDes.Trim() + "|" + enc_winuser + "|" + enc_winpass);
                        }
                    }
                }
                catch (Exception ex)
                {
                    RPCWebOpener.Log.WriteErrorLog("Exception @ AddHostDesc: " + ex.Message.ToString());
                }
                // The write runs even after a read failure, using whatever entries were gathered
                // before it; its own exceptions are discarded.
                try
                {
                    WriteHostDescriptionsXML(HostDesc, "modifyUser");
                }
                catch (Exception)
                {
                }
            }
        }

		/// <summary>
		/// write the host description details to configuration
		/// </summary>
		/// <param name="HostDes">host alias</param>
		/// <param name="Password">host password</param>
		/// <param name="WinUser">local machine username</param>
		/// <param name="WinPass">local machine password</param>
		public static void AddToHostDescriptionXML(string HostDes, string Password, string WinUser, string WinPass)
        {
            // Builds the current user's entries as pipe strings, replacing HostDes's entry with
            // the new credentials and keeping every other host's stored encrypted values, then
            // passes the list to WriteHostDescriptionsXML with "modifyUser", which rewrites each
            // listed host.
            lock (_lockObject)
            {
                var configSettingsKey = new RPCWebOpener.IniFile("RPCSettings.ini");

                List<string> HostDesc = new List<string>();
                try
                {
                    XmlDocument XMLDoc = new XmlDocument();
                    bool isErr = false;
                    // The existing file is read from App.dataPath here, while
                    // WriteHostDescriptionsXML builds its path from Path.INI.
                    if (File.Exists(RPCWebOpener.App.dataPath + "HostDescriptions.xml"))
                    {
                        XMLDoc.Load(RPCWebOpener.App.dataPath + "HostDescriptions.xml");


                        XmlNodeList node1 = XMLDoc.SelectNodes("/CalvaBex");

                        // node1[0] is the CalvaBex root. If the root has another name, it is null,
                        // the next call throws, and the read ends in the empty catch below.
                        XmlNode calvaBexNode = node1[0];
                        string username = string.Empty;
						// The web-logged-in user takes precedence; userTopicID from
						// RPCSettings.ini is used only when that value is null or empty.
						username = RPCWebOpener.App.WebLoggedinUser;

						if (string.IsNullOrEmpty(username))
						{
							username = configSettingsKey.Read("userTopicID", "WebLauncher");
						}

						// Base64 can hold '+', '/' and '=', and can start with a digit, which XML
						// names reject, so EncodeName escapes them. Example: "ab" gives UTF-8
						// bytes 0x61 0x62, Base64 "YWI=", and the element name YWI_x003D_.
						string userbyte = Convert.ToBase64String(Encoding.UTF8.GetBytes(username));
                        userbyte = System.Xml.XmlConvert.EncodeName(userbyte);
                        // A bare name is a relative XPath, so only a direct child of CalvaBex with
                        // that exact encoded name matches.
                        XmlNode usernode = calvaBexNode.SelectSingleNode(userbyte);

                        bool IsHostinXML = false;

                        if (usernode != null && usernode.HasChildNodes)
                        {
							foreach (XmlNode n in usernode.ChildNodes)
                            {
                                // Nodes with fewer than two attributes, such as the NoHosts
                                // marker, are skipped.
                                if (n.Attributes.Count >= 2)
                                {
                                    string details = string.Empty;
                                    //same host
                                    if (HostDes.Trim() == n.Attributes.GetNamedItem("Hostname").Value.Trim())
                                    {
										//password
										if (!string.IsNullOrEmpty(Password))
										{
											// The password is converted by
											// Utilities.ConvertToBase64ForPK and then encrypted.
											// ReadHostDescriptionsXML reverses both steps in the
											// opposite order: it decrypts first, then calls
											// Utilities.ConvertFromBase64.
											string hKey = Utilities.ConvertToBase64ForPK(Password, ref isErr);
											string enc_Password = AesHostKeyEncrypt(hKey);
											details = HostDes.Trim() + "|" + enc_Password;
										}
										//win user pass 
										else if (!string.IsNullOrEmpty(WinUser) && !string.IsNullOrEmpty(WinPass))
										{
											string enc_username = AesHostKeyEncrypt(WinUser);
											string enc_winpass = AesHostKeyEncrypt(WinPass);
											
											// Example: "srv1||U|P" splits into srv1, "", U and P,
											// so the written entry has Hostname srv1, an empty
											// Hostkey, Hostwinuser U, Hostwinpass P and IsEnabled,
											// five attributes in all.
											details = HostDes.Trim() + "||" + enc_username + "|" + enc_winpass;

										}
										else
										{
											string enc_Password = string.Empty;

											details = HostDes.Trim() + "|" + enc_Password;

										}
										// Set whichever credential branch ran, so the host is not
										// appended a second time below.
										IsHostinXML = true;

                                    }
                                    //Password
                                    else if (n.Attributes.Count == 3 && !string.IsNullOrEmpty(n.Attributes.GetNamedItem("Hostkey").Value.Trim()))
                                    {
										details = n.Attributes.GetNamedItem("Hostname").Value.Trim() + "|"
                                            + n.Attributes.GetNamedItem("Hostkey").Value.Trim();
                                    }
                                    //win user pass
                                    else if (n.Attributes.Count > 3)
                                    {
                                        if (!string.IsNullOrEmpty(n.Attributes.GetNamedItem("Hostwinuser").Value.Trim())
                                            || !string.IsNullOrEmpty(n.Attributes.GetNamedItem("Hostwinpass").Value.Trim()))
                                        {
											details = n.Attributes.GetNamedItem("Hostname").Value.Trim() + "|"
                                                + n.Attributes.GetNamedItem("Hostwinuser").Value.Trim() + "|"
                                                + n.Attributes.GetNamedItem("Hostwinpass").Value.Trim();

                                        }
                                    }
                                    if (!string.IsNullOrEmpty(details))
                                    {
                                        HostDesc.Add(details);
                                    }
                                }
                            }
						}
                        if (!IsHostinXML)
                        {
							//password
							if (!string.IsNullOrEmpty(Password))
                            {
								// Same two-step encoding as for a known host, so reading treats
								// both alike.
								string hKey = Utilities.ConvertToBase64ForPK(Password, ref isErr);
								string enc_Password = AesHostKeyEncrypt(hKey);
                                HostDesc.Add(HostDes.Trim() + "|" + enc_Password);
                            }
							//win user pass
							else if (!string.IsNullOrEmpty(WinUser) && !string.IsNullOrEmpty(WinPass))
                            {

                                string enc_username = AesHostKeyEncrypt(WinUser);
                                string enc_winpass = AesHostKeyEncrypt(WinPass);

                                // Example: "srv2|U|P" gives three fields, written as Hostname
                                // srv2, Hostwinuser U, Hostwinpass P and IsEnabled, with no
                                // Hostkey attribute.
                                HostDesc.Add(HostDes.Trim() + "|" + enc_username + "|" + enc_winpass);
                            }
                            else
                            {
                                // A new host with no credentials becomes a Windows-form entry with
                                // both values empty; ReadHostDescriptionsXML then returns empty
                                // strings for its OSUser and OSPass keys.
                                string enc_username = string.Empty;
                                string enc_winpass = string.Empty;

                                HostDesc.Add(HostDes.Trim() + "|" + enc_username + "|" + enc_winpass);
                            }
                        }
                    }
                    else
                    {
                        // No file yet: the same three choices as for a new host apply, and the
                        // write creates the file with the CalvaBex root and the user element.
                        if (!string.IsNullOrEmpty(Password))
                        {
							string hKey = Utilities.ConvertToBase64ForPK(Password, ref isErr);
							string enc_Password = AesHostKeyEncrypt(hKey);
                            HostDesc.Add(HostDes.Trim() + "|" + enc_Password);
                        }
                        else if (!string.IsNullOrEmpty(WinUser) && !string.IsNullOrEmpty(WinPass))
                        {

                            string enc_winuser = AesHostKeyEncrypt(WinUser);
                            string enc_winpass = AesHostKeyEncrypt(WinPass);

                            HostDesc.Add(HostDes.Trim() + "|" + enc_winuser + "|" + enc_winpass);
                        }
                        else
                        {
                            string enc_winuser = string.Empty;
                            string enc_winpass = string.Empty;
                            HostDesc.Add(HostDes.Trim() + "|" + enc_winuser + "|" + enc_winpass);
                        }
                    }
                }
                catch (Exception)
                {
                }
                // Each listed host replaces its stored entry in turn; hosts not in the list stay
                // in the file as they are.
                try
                {
                    WriteHostDescriptionsXML(HostDesc, "modifyUser");
                }
                catch (Exception)
                {
                }
            }

        }
        /// <summary>
        /// Rebuilds HostDescriptions.xml from scratch with only the current user's element: the old
        /// file is deleted first, so the elements of other users are not written back.
        /// </summary>
        public static void WriteHostDescriptionsXML_Old(List<string> hDList)
        {
            var configSettingsKey = new RPCWebOpener.IniFile("RPCSettings.ini");
            var pathIni = new RPCWebOpener.IniFile("Path.INI");
            // Same Path.INI lookup and user-element name as WriteHostDescriptionsXML.
            string datasPath = pathIni.Read("path", "Path");
            string xmlFilePath = datasPath + "HostDescriptions.xml";
            RPCWebOpener.Log.WriteErrorLog("data path: " + datasPath.ToString());

            string username = string.Empty;
			username = RPCWebOpener.App.WebLoggedinUser;

			if (string.IsNullOrEmpty(username))
			{
				username = configSettingsKey.Read("userTopicID", "WebLauncher");
			}

			string userbyte = Convert.ToBase64String(Encoding.UTF8.GetBytes(username));
            userbyte = System.Xml.XmlConvert.EncodeName(userbyte);
            RPCWebOpener.Log.WriteErrorLog("User : " + username.ToString());
            RPCWebOpener.Log.WriteErrorLog("ConvertedUsername : " + userbyte.ToString());

            try
            {
                if (File.Exists(xmlFilePath))
                {
                    // A failed delete is ignored; the writer below opens the same path and
                    // overwrites the file.
                    File.Delete(xmlFilePath);
                }
            }
            catch (Exception)
            {
            }
            try
            {
                // Elements are written in nesting order, and each WriteStartElement is closed by a
                // matching WriteEndElement further down.
                XmlTextWriter textWritter = new XmlTextWriter(xmlFilePath, Encoding.UTF8);
                textWritter.Formatting = Formatting.Indented;
                //write beginning file.
                textWritter.WriteStartDocument();

                //write start element.
                textWritter.WriteStartElement("CalvaBex");
                textWritter.WriteStartElement(userbyte);
                foreach (string hd in hDList)
                {
                    String[] splithD = hd.Split('|');
                    textWritter.WriteStartElement("HostDesc");
                    // The field count picks the attributes: four is host|key|user|pass, three is
                    // host|user|pass, two is host|key. Any other count writes a HostDesc with only
                    // IsEnabled.
                    if (splithD.Length == 4)
                    {
                        textWritter.WriteAttributeString("Hostname", splithD[0]);
                        textWritter.WriteAttributeString("Hostkey", splithD[1]);
                        textWritter.WriteAttributeString("Hostwinuser", splithD[2]);
                        textWritter.WriteAttributeString("Hostwinpass", splithD[3]);
                    }
                    if (splithD.Length == 3)
                    {
                        textWritter.WriteAttributeString("Hostname", splithD[0]);
                        textWritter.WriteAttributeString("Hostwinuser", splithD[1]);
                        textWritter.WriteAttributeString("Hostwinpass", splithD[2]);
                    }
                    if (splithD.Length == 2)
                    {
                        textWritter.WriteAttributeString("Hostname", splithD[0]);
                        textWritter.WriteAttributeString("Hostkey", splithD[1]);
                    }
                    // Every HostDesc gets IsEnabled="1". That is why a key entry has three
                    // attributes and a Windows entry four or five, the counts that the Add, Read
                    // and Delete methods test.
                    textWritter.WriteAttributeString("IsEnabled", "1");
                    textWritter.WriteEndElement();
                }
                // An empty list writes a single NoHosts child instead; readers skip it because it
                // has no attributes.
                if (hDList.Count == 0)
                {
                    textWritter.WriteStartElement("NoHosts");
                    textWritter.WriteEndElement();
                }
                // Closes the user element, then CalvaBex on the next line.
                textWritter.WriteEndElement();
                textWritter.WriteEndElement();
                textWritter.WriteEndDocument();
                textWritter.Flush();
                textWritter.Close();
            }
            catch (Exception)
            {
            }
        }

		/// <summary>
		/// Writes the host description details 
		/// </summary>
		/// <param name="hDList">host name, key and credential list</param>
		/// <param name="modifyValue">flag value</param>
		public static void WriteHostDescriptionsXML(List<string> hDList, string modifyValue)
        {
            // Handles one entry per call: it removes the user's HostDesc whose Hostname equals the
            // first field, then appends a new HostDesc built from the split fields. It creates the
            // file or the user element when missing. With "deleteUser" it removes the whole user
            // element instead.
            var configSettingsKey = new RPCWebOpener.IniFile("RPCSettings.ini");
            var pathIni = new RPCWebOpener.IniFile("Path.INI");
            // The Path.INI value is joined directly to the file name, so it needs a trailing
            // separator.
            string datasPath = pathIni.Read("path", "Path");
            string xmlFilePath = datasPath + "HostDescriptions.xml";
            RPCWebOpener.Log.WriteErrorLog("data path: " + datasPath.ToString());

            string username = string.Empty;
            username = RPCWebOpener.App.WebLoggedinUser;

            if (string.IsNullOrEmpty(username))
            {
                username = configSettingsKey.Read("userTopicID", "WebLauncher");
            }

            string userbyte = Convert.ToBase64String(Encoding.UTF8.GetBytes(username));
            userbyte = System.Xml.XmlConvert.EncodeName(userbyte);
            RPCWebOpener.Log.WriteErrorLog("User : " + username.ToString());
            RPCWebOpener.Log.WriteErrorLog("ConvertedUsername : " + userbyte.ToString());
            // temp holds the split fields of the single entry being written, and length their
            // count; they stay null and 0 unless modifyValue is "modifyUser".
            string[] temp = null;
			int length = 0;
            if (modifyValue == "modifyUser")
            {
                // Example: ["srv1|k","srv2|U|P"] makes two calls: the first rewrites srv1 as a
                // three-attribute key entry, the second srv2 as a four-attribute Windows entry.
                if (hDList.Count > 1)
                {
                    // What follows replaces one host's entry: each host of the list is written in turn.
                    foreach (string hd in hDList)
                    {
                        WriteHostDescriptionsXML(new List<string> { hd }, modifyValue);
                    }
                    // Returning keeps this outer call from handling the list again after the
                    // per-entry calls have written it.
                    return;
                }
                // Only one entry reaches this loop, so it just takes that entry's split. Example:
                // "srv1|abc=" gives temp ["srv1","abc="] and length 2.
                foreach (string hd in hDList)
                {
                    temp = hd.Split('|');
                }
                length = temp.Length;
            }
            XmlDocument doc = new XmlDocument();
            try
            {
                // A missing file is created with the CalvaBex root and an empty element for the
                // current user, so the XDocument load below finds that element.
                if (File.Exists(xmlFilePath))
                {
                    doc.Load(xmlFilePath);
                }
                else
                {
                    XmlElement calvabexnode = doc.CreateElement(string.Empty, "CalvaBex", string.Empty);
                    doc.AppendChild(calvabexnode);
                    XmlElement userNode = doc.CreateElement(string.Empty, userbyte, string.Empty);
                    calvabexnode.AppendChild(userNode);
                    doc.Save(xmlFilePath);

                }
            }
            catch (Exception ex)
            {
				// Load or create failures are only logged, and the update continues into the next
				// block.
				RPCWebOpener.Log.WriteErrorLog("Exception @ writehostdesc: " + ex.ToString());
			}
			try
            {
                // The file is read again as an XDocument, and all edits go through it; doc only
                // served to check or create the file.
                XmlNode node1 = doc.DocumentElement;
                if (doc.SelectNodes(node1.Name.ToString()) != null)
                {
                    XDocument document = XDocument.Load(xmlFilePath);
                    // Descendants searches at any depth below CalvaBex, and only the first element
                    // with the encoded user name is used.
                    XElement usernode = document.Descendants("CalvaBex").Descendants(userbyte).FirstOrDefault();
                    if (usernode != null)
                    {
                        // deleteUser removes the user element with all its hosts, saves, and
                        // returns without adding anything.
                        if (modifyValue == "deleteUser")
                        {
                            usernode.Remove();
                            document.Save(xmlFilePath);
                            return;
                        }

                        // Exact, untrimmed match of Hostname with the first field; only the first
                        // match is removed and saved. The new entry is then appended, so a
                        // replaced host moves to the end of the user's list.
                        XElement hostname_node = document.Descendants("CalvaBex").Descendants(userbyte).Descendants("HostDesc").Where(m => (string)m.Attribute("Hostname") == temp[0]).FirstOrDefault();
                        if (hostname_node != null)
                        {
                            hostname_node.Remove();
                            document.Save(xmlFilePath);
                        }
                    }

                    // The same usernode reference decides whether the entry goes into the existing
                    // user element or into a new one.
                    if (usernode != null)
                    {
                        try
                        {
                            // Lengths 4, 3 and 2 match the pipe layouts; any other length adds
                            // nothing, so a one-field entry only removes its host.
                            switch (length)
                            {
                                case 4:
                                    // Example: temp ["srv2","","U","P"] adds a HostDesc with
                                    // Hostname srv2, an empty Hostkey, Hostwinuser U, Hostwinpass
                                    // P and IsEnabled 1.
                                    document.Descendants("CalvaBex").Descendants(userbyte).FirstOrDefault().Add(
                                                             new XElement("HostDesc",
                                                             new XAttribute("Hostname", temp[0]),
                                                             new XAttribute("Hostkey", temp[1]),
                                                             new XAttribute("Hostwinuser", temp[2]),
                                                             new XAttribute("Hostwinpass", temp[3]),
                                                             new XAttribute("IsEnabled", "1")
                                                             ));
                                    document.Save(xmlFilePath);
                                    break;
                                case 3:
                                    document.Descendants("CalvaBex").Descendants(userbyte).FirstOrDefault().Add(
                                                             new XElement("HostDesc",
                                                             new XAttribute("Hostname", temp[0]),
                                                             new XAttribute("Hostwinuser", temp[1]),
                                                             new XAttribute("Hostwinpass", temp[2]),
                                                             new XAttribute("IsEnabled", "1")
                                                             ));
                                    document.Save(xmlFilePath);
                                    break;
                                case 2:
                                    document.Descendants("CalvaBex").Descendants(userbyte).FirstOrDefault().Add(
                                                             new XElement("HostDesc",
                                                             new XAttribute("Hostname", temp[0]),
                                                             new XAttribute("Hostkey", temp[1]),
															 new XAttribute("IsEnabled", "1")
                                                             ));
                                    document.Save(xmlFilePath);
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
							// A failure here is only logged; by this point the host's old entry
							// has already been removed and saved.
							RPCWebOpener.Log.WriteErrorLog("Inner exception @ WriteHost if:" + ex.ToString());

						}
					}
                    else
                    {
                        // No user element yet: it is created under the first CalvaBex with this
                        // host as its only HostDesc.
                        try
                        {
                            switch (length)
                            {
                                case 4:
                                    document.Descendants("CalvaBex").FirstOrDefault().Add(
                                                             new XElement(userbyte,
                                                             new XElement("HostDesc",
                                                             new XAttribute("Hostname", temp[0]),
                                                             new XAttribute("Hostkey", temp[1]),
                                                             new XAttribute("Hostwinuser", temp[2]),
                                                             new XAttribute("Hostwinpass", temp[3]),
                                                             new XAttribute("IsEnabled", "1")
                                                             )));
                                    document.Save(xmlFilePath);
                                    break;
                                case 3:
                                    document.Descendants("CalvaBex").FirstOrDefault().Add(
                                                             new XElement(userbyte,
                                                             new XElement("HostDesc",
                                                             new XAttribute("Hostname", temp[0]),
                                                             new XAttribute("Hostwinuser", temp[1]),
                                                             new XAttribute("Hostwinpass", temp[2]),
                                                             new XAttribute("IsEnabled", "1")
                                                             )));
                                    document.Save(xmlFilePath);
                                    break;
                                case 2:
                                    document.Descendants("CalvaBex").FirstOrDefault().Add(
                                                             new XElement(userbyte,
                                                             new XElement("HostDesc",
                                                             new XAttribute("Hostname", temp[0]),
                                                             new XAttribute("Hostkey", temp[1]),
														    new XAttribute("IsEnabled", "1")
															 )));
                                    document.Save(xmlFilePath);
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            RPCWebOpener.Log.WriteErrorLog("Inner exception @ WriteHost else:" + ex.ToString());
                        }
                    }

                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Fills HostDic for the current user. A key entry maps Hostname to its key, decrypted and
        /// then Base64-decoded. A Windows entry adds two keys, Hostname+"OSUser" and
        /// Hostname+"OSPass", holding the decrypted values.
        /// </summary>
        public static void ReadHostDescriptionsXML(out Dictionary<string, string> HostDic)
        {
            lock (_lockObject)
            {
                // Assigned before anything can fail, so callers get an empty dictionary when the
                // file is missing or reading throws.
                HostDic = new Dictionary<string, string>();
                var configSettingsKey = new RPCWebOpener.IniFile("RPCSettings.ini");

                string username = string.Empty;
                username = RPCWebOpener.App.WebLoggedinUser;

                if (string.IsNullOrEmpty(username))
                {
                    username = configSettingsKey.Read("userTopicID", "WebLauncher");
                }

                string userbyte = Convert.ToBase64String(Encoding.UTF8.GetBytes(username));
                userbyte = System.Xml.XmlConvert.EncodeName(userbyte);
                try
                {
                    XmlDocument XMLDoc = new XmlDocument();
                    RPCWebOpener.Log.WriteErrorLog("1");

                    var pathIni = new RPCWebOpener.IniFile("Path.INI");
                    string datasPath = pathIni.Read("path", "Path");
                    RPCWebOpener.Log.WriteErrorLog("data path: " + datasPath.ToString());
                    if (File.Exists(datasPath + "HostDescriptions.xml"))
                    {
                        RPCWebOpener.Log.WriteErrorLog("2");
                        XMLDoc.Load(datasPath + "HostDescriptions.xml");
                        XmlNodeList node1 = XMLDoc.SelectNodes("/CalvaBex");
                        
						string hostnameAttribute = string.Empty;
                        string Hostkey = string.Empty;
                        string hostWinUser = string.Empty;
                        string hostWinPass = string.Empty;
                        XmlNode calvaBexNode = node1[0];
                        // Relative XPath: only a direct child of CalvaBex named after the encoded
                        // user matches.
                        XmlNode usernode = calvaBexNode.SelectSingleNode(userbyte);

                        if (usernode != null && usernode.HasChildNodes)
                        {
							foreach (XmlNode n in usernode.ChildNodes)
                            {
                                // Nodes with fewer than three attributes, including NoHosts, are
                                // ignored.
                                if (n.Attributes.Count >= 3)
								{
									hostnameAttribute = n.Attributes.GetNamedItem("Hostname").Value.Trim();
                                    // Exactly three attributes is the key form; an empty Hostkey
                                    // adds nothing, so a host whose key DeleteHostDesc cleared is
                                    // absent from the result.
                                    if (n.Attributes.Count == 3)
									{ 
										Hostkey = n.Attributes.GetNamedItem("Hostkey").Value.Trim();
										if (!string.IsNullOrEmpty(Hostkey))
										{
											// Decrypts and then calls Utilities.ConvertFromBase64,
											// the reverse order of AddToHostDescriptionXML's
											// encoding.
											string key = Utilities.ConvertFromBase64(AesHostKeyDecrypt(Hostkey), "0");
											// Dictionary.Add throws on a repeated Hostname; the
											// catch below logs it, and the dictionary keeps the
											// entries added before it.
											HostDic.Add(hostnameAttribute, key);
										}
                                    }
                                    else if (n.Attributes.Count > 3)
                                    {
										// Example: host srv2 gives the keys "srv2OSUser" and
										// "srv2OSPass".
										string userKey = hostnameAttribute + "OSUser";
										string passKey = hostnameAttribute + "OSPass";

										if (n.Attributes.GetNamedItem("Hostwinuser") != null)
                                        {
                                            hostWinUser = n.Attributes.GetNamedItem("Hostwinuser").Value.Trim();
                                        }

										// AesHostKeyDecrypt returns an empty string for empty
										// input or on failure, so blank attributes give empty
										// values, not exceptions.
										string hostWinUserDecry = AesHostKeyDecrypt(hostWinUser);
										HostDic.Add(userKey, hostWinUserDecry);

										if (n.Attributes.GetNamedItem("Hostwinpass") != null)
                                        {
                                            hostWinPass = n.Attributes.GetNamedItem("Hostwinpass").Value.Trim();
                                        }

										string hostWinPassDecry = AesHostKeyDecrypt(hostWinPass);
										HostDic.Add(passKey, hostWinPassDecry);
									}
								}
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    RPCWebOpener.Log.WriteErrorLog("3");
                    RPCWebOpener.Log.WriteErrorLog("Exception @ ReadHostDescriptionsXML: " + ex.Message.ToString());
                }
            }

        }
        /////for remember key

        public static void AddToHostDescriptionRMXML(string HostDes, string RememberKey)
        {
            // Merges RememberKey for HostDes into the current user's entries in HostDescRM.xml,
            // stored as given with no encryption, and rewrites the file through
            // WriteHostDescriptionsRMXML. An empty RememberKey removes a known host and adds
            // nothing for an unknown one.
            lock (_lockObject)
            {
                var configSettingsKey = new RPCWebOpener.IniFile("RPCSettings.ini");
                List<string> HostDesc = new List<string>();
                try
                {
                    XmlDocument XMLDoc = new XmlDocument();
                    configSettingsKey = new RPCWebOpener.IniFile("RPCSettings.ini");
                    var pathIni = new RPCWebOpener.IniFile("Path.INI");
                    string datasPath = pathIni.Read("path", "Path");
                    RPCWebOpener.Log.WriteErrorLog("data path: " + datasPath.ToString());
                    // If HostDescRM.xml is missing, the list holds only the new key, if one was
                    // given.
                    if (File.Exists(datasPath + "HostDescRM.xml"))
                    {
                        XMLDoc.Load(datasPath + "HostDescRM.xml");
                        XmlNodeList node1 = XMLDoc.SelectNodes("/CalvaBex");
                        XmlNode calvaBexNode = node1[0];
                        string username = string.Empty;
						username = RPCWebOpener.App.WebLoggedinUser;
						if (string.IsNullOrEmpty(username))
						{
							username = configSettingsKey.Read("userTopicID", "WebLauncher");
						}
						string userbyte = Convert.ToBase64String(Encoding.UTF8.GetBytes(username));
                        userbyte = System.Xml.XmlConvert.EncodeName(userbyte);
                        XmlNode usernode = calvaBexNode.SelectSingleNode(userbyte);
                        bool IsHostinXML = false;

                        if (usernode != null && usernode.HasChildNodes)
                        {
                            foreach (XmlNode n in usernode.ChildNodes)
                            {
                                // Entries carry Hostname and RememberKey, so two attributes is the
                                // normal case; NoHosts has none and is skipped.
                                if (n.Attributes.Count >= 2)
                                {
                                    string details = string.Empty;
                                    //same host
                                    if (HostDes.Trim() == n.Attributes.GetNamedItem("Hostname").Value.Trim())
                                    {
                                        // With an empty RememberKey the host stays out of the
                                        // list, and since the rewrite takes this user's hosts only
                                        // from the list, its entry disappears.
                                        if (!string.IsNullOrEmpty(RememberKey))
                                        {
                                            details = HostDes.Trim() + "|" + RememberKey;
                                        }
                                        IsHostinXML = true;
                                    }
                                    else if (n.Attributes.Count == 2 && !string.IsNullOrEmpty(n.Attributes.GetNamedItem("RememberKey").Value.Trim()))
                                    {
                                        details = n.Attributes.GetNamedItem("Hostname").Value.Trim() + "|"
                                            + n.Attributes.GetNamedItem("RememberKey").Value.Trim();
                                    }

                                    if (!string.IsNullOrEmpty(details))
                                    {
                                        HostDesc.Add(details);
                                    }
                                }
                            }
                        }
						if (!IsHostinXML && (!string.IsNullOrEmpty(RememberKey)))
						{
							// Example: a stored srv1|k1 plus a call for srv2 with k2 gives the
							// list [srv1|k1, srv2|k2].
							HostDesc.Add(HostDes.Trim() + "|" + RememberKey);
						}

					}
                    else
                    {
                        // No file and an empty key leave the list empty, so the rewrite creates
                        // the file with a NoHosts child for this user.
                        if (!string.IsNullOrEmpty(RememberKey))
                        {
                            HostDesc.Add(HostDes.Trim() + "|" + RememberKey);
                        }
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                    // Runs even if reading failed; an empty list at that point replaces the user's
                    // hosts with a NoHosts child.
                    WriteHostDescriptionsRMXML(HostDesc);
                }
                catch (Exception)
                {
                }
            }


        }
        /// <summary>
        /// Rewrites HostDescRM.xml with the current user's element built from hDList, each
        /// "host|key" entry giving a HostDesc with Hostname and RememberKey. The old file is loaded
        /// into otherUsersDoc before it is deleted. Other users' elements are then copied back
        /// after the current user's element, which ends up first under CalvaBex.
        /// </summary>
        public static void WriteHostDescriptionsRMXML(List<string> hDList)
        {
            var configSettingsKey = new RPCWebOpener.IniFile("RPCSettings.ini");
            var pathIni = new RPCWebOpener.IniFile("Path.INI");
            string datasPath = pathIni.Read("path", "Path");
            string xmlFilePath = datasPath + "HostDescRM.xml";
            RPCWebOpener.Log.WriteErrorLog("data path: " + datasPath.ToString());

            string username = string.Empty;
            username = RPCWebOpener.App.WebLoggedinUser;

            if (string.IsNullOrEmpty(username))
            {
                username = configSettingsKey.Read("userTopicID", "WebLauncher");
            }
            string userbyte = Convert.ToBase64String(Encoding.UTF8.GetBytes(username));
            userbyte = System.Xml.XmlConvert.EncodeName(userbyte);
            XmlDocument otherUsersDoc = new XmlDocument();
            try
            {
                if (File.Exists(xmlFilePath))
                {
                    otherUsersDoc.Load(xmlFilePath);
                    // The load must come before the delete. If the load throws, the delete is
                    // skipped and otherUsersDoc stays empty, so only the current user's element is
                    // written.
                    File.Delete(xmlFilePath);
                }
            }
            catch (Exception)
            {
            }
            try
            {
                XmlTextWriter textWritter = new XmlTextWriter(xmlFilePath, Encoding.UTF8);
                textWritter.Formatting = Formatting.Indented;
                //write beginning file.
                textWritter.WriteStartDocument();

                //write start element.
                textWritter.WriteStartElement("CalvaBex");
                // The current user's element is built from the list alone, replacing whatever it
                // held before.
                textWritter.WriteStartElement(userbyte);
                foreach (string hd in hDList)
                {
                    // Each entry needs a pipe, or splithD[1] throws into the catch below; the
                    // strings built in AddToHostDescriptionRMXML always contain one. A key
                    // containing '|' keeps only the part before the next pipe.
                    String[] splithD = hd.Split('|');
                    textWritter.WriteStartElement("HostDesc");
                    textWritter.WriteAttributeString("Hostname", splithD[0]);
                    textWritter.WriteAttributeString("RememberKey", splithD[1]);//key
                    textWritter.WriteEndElement();
                }
                // An empty list writes NoHosts, which ReadHostDescRMXML skips because it has no
                // attributes.
                if (hDList.Count == 0)
                {
                    textWritter.WriteStartElement("NoHosts");
                    textWritter.WriteEndElement();
                }
                textWritter.WriteEndElement();
                // The other web users' nodes are written back as they were.
                foreach (XmlNode otherUser in otherUsersDoc.SelectNodes("/CalvaBex/*"))
                {
                    // Element names are compared, so the current user's old element is skipped and
                    // not written twice.
                    if (otherUser.Name != userbyte)
                    {
                        otherUser.WriteTo(textWritter);
                    }
                }
                // Closes CalvaBex after the copied elements, so they stay inside the root.
                textWritter.WriteEndElement();
                textWritter.WriteEndDocument();
                textWritter.Flush();
                textWritter.Close();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Returns the current user's host-to-RememberKey pairs as stored, with no decryption. A
        /// missing file gives an empty dictionary; a repeated Hostname throws inside Add, and the
        /// empty catch ends the read, keeping the pairs read so far.
        /// </summary>
        public static void ReadHostDescRMXML(out Dictionary<string, string> HostDic)
        {
            lock (_lockObject)
            {
                HostDic = new Dictionary<string, string>();
                var configSettingsKey = new RPCWebOpener.IniFile("RPCSettings.ini");

                string username = string.Empty;
                username = RPCWebOpener.App.WebLoggedinUser;

                if (string.IsNullOrEmpty(username))
                {
                    username = configSettingsKey.Read("userTopicID", "WebLauncher");
                }

                string userbyte = Convert.ToBase64String(Encoding.UTF8.GetBytes(username));
                userbyte = System.Xml.XmlConvert.EncodeName(userbyte);
                try
                {
                    XmlDocument XMLDoc = new XmlDocument();
                    var pathIni = new RPCWebOpener.IniFile("Path.INI");
                    string datasPath = pathIni.Read("path", "Path");
                    RPCWebOpener.Log.WriteErrorLog("data path: " + datasPath.ToString());
                    if (File.Exists(datasPath + "HostDescRM.xml"))
                    {
                        XMLDoc.Load(datasPath + "HostDescRM.xml");

                        XmlNodeList node1 = XMLDoc.SelectNodes("/CalvaBex");
                        string hostname = string.Empty;
                        string RememberKey = string.Empty;
                        XmlNode calvaBexNode = node1[0];
                        // Relative XPath: only a direct child of CalvaBex named after the encoded
                        // user matches.
                        XmlNode usernode = calvaBexNode.SelectSingleNode(userbyte);

                        if (usernode != null && usernode.HasChildNodes)
                        {
                            foreach (XmlNode n in usernode.ChildNodes)
                            {
                                // NoHosts and other nodes with fewer than two attributes are
                                // skipped.
                                if (n.Attributes.Count >= 2)
                                {
                                    hostname = n.Attributes.GetNamedItem("Hostname").Value.Trim();
                                    RememberKey = n.Attributes.GetNamedItem("RememberKey").Value.Trim();
                                    HostDic.Add(hostname, RememberKey);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Encrypts with AES using the provider's default CBC mode and PKCS7 padding and returns
        /// the ciphertext as Base64. Null or empty input returns an empty string without
        /// encrypting. An exception is logged and also yields an empty string, so an empty result
        /// can mean either case.
        /// </summary>
        public static string AesHostKeyEncrypt(string plainText)
        {
            string encryptHostKey = string.Empty;
            if (!string.IsNullOrEmpty(plainText))
            {
                try
                {
                    // Key and IV are fixed and match AesHostKeyDecrypt; they must change together
                    // there, and values already stored can only be read with the pair that wrote
                    // them.
                    byte[] key = Encoding.ASCII.GetBytes("REPLACE_WITH_32_BYTE_AES_KEY____");
                    byte[] iv = Encoding.ASCII.GetBytes("REPLACE_IV_16B__");
                    byte[] encrypted;
                    using (AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider())
                    {
                        ICryptoTransform encryptor = aesAlg.CreateEncryptor(key, iv);
                        using (MemoryStream msEncrypt = new MemoryStream())
                        {
                            using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                            {
                                using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                                {
                                    // StreamWriter encodes as UTF-8 by default. Disposing it also
                                    // disposes the CryptoStream, which flushes the final padded
                                    // block, so ToArray must come after this using closes.
                                    swEncrypt.Write(plainText);
                                }
                                // MemoryStream.ToArray still works after the stream is closed.
                                // Example: a five-byte input pads to one 16-byte block, which
                                // becomes 24 Base64 characters.
                                encrypted = msEncrypt.ToArray();
                            }
                        }
                    }
                    //return the encrypted bytes from the memory stream.
                    encryptHostKey = Convert.ToBase64String(encrypted); ;
                }
                catch (Exception ex)
                {
                    RPCWebOpener.Log.WriteErrorLog("Exception @ AesHostKeyEncrypt [" + ex.ToString() + "]");
                }
            }
            return encryptHostKey;
        }
        /// <summary>
        /// Reverses AesHostKeyEncrypt: it Base64-decodes the input, decrypts with the same key and
        /// IV, and decodes the bytes as UTF-8. Empty input returns an empty string; bad Base64 or a
        /// decryption error is logged and also gives an empty string.
        /// </summary>
        public static string AesHostKeyDecrypt(string encryptedHostkey)
        {
            string decryptedHostKey = string.Empty;
            if (!string.IsNullOrEmpty(encryptedHostkey))
            {
                try
                {
                    // Invalid Base64 throws FormatException here, which the catch logs.
                    byte[] cipherText = Convert.FromBase64String(encryptedHostkey);
                    byte[] key = Encoding.ASCII.GetBytes("REPLACE_WITH_32_BYTE_AES_KEY____");
                    byte[] iv = Encoding.ASCII.GetBytes("REPLACE_IV_16B__");
                    byte[] decrypted;
                    using (AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider())
                    {
                        ICryptoTransform decryptor = aesAlg.CreateDecryptor(key, iv);
                        using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                        {
                            using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                            {
                                // Padding makes the ciphertext at least as long as the plaintext,
                                // so a buffer of the ciphertext's length holds the result; bytes
                                // the read does not fill stay zero. Example: 16 ciphertext bytes
                                // from a five-byte plaintext leave eleven zero bytes.
                                byte[] fromEncrypt = new byte[cipherText.Length];
                                csDecrypt.Read(fromEncrypt, 0, fromEncrypt.Length);
                                decrypted = fromEncrypt.ToArray();
                            }
                        }
                    }
                    // TrimEnd(char.MinValue) strips those zero bytes, which decode as '\0'; a
                    // plaintext that itself ends in '\0' loses those characters too.
                    decryptedHostKey = Encoding.UTF8.GetString(decrypted, 0, decrypted.Length).TrimEnd(char.MinValue);

                }
                catch (Exception ex)
                {
                    RPCWebOpener.Log.WriteErrorLog("Exception @ AesHostKeyDecrypt [" + ex.ToString() + "]");
                }
            }
            return decryptedHostKey;
        }

		/// <summary>
		/// used to delete the pk
		/// </summary>
		/// <param name="HostDes">host alias</param>
		/// <param name="PKAWL">value that has to be deleted</param>
		public static void DeleteHostDesc(string HostDes, string PKAWL)
        {
            // Clears one kind of credential for HostDes. PKAWL "APC" empties the Hostkey of a
            // key-form entry, and "AWL" empties the Windows user and password of a Windows-form
            // entry. Every other host, and HostDes when the kind does not match, keeps its stored
            // values. The list is written only when it is non-empty.
            lock (_lockObject)
            {
                var configSettingsKey = new RPCWebOpener.IniFile("RPCSettings.ini");
                List<string> HostDesc = new List<string>();
                try
                {
                    XmlDocument XMLDoc = new XmlDocument();
                    configSettingsKey = new RPCWebOpener.IniFile("RPCSettings.ini");
                    var pathIni = new RPCWebOpener.IniFile("Path.INI");
                    string datasPath = pathIni.Read("path", "Path");
                    RPCWebOpener.Log.WriteErrorLog("data path: " + datasPath.ToString());
                    if (File.Exists(datasPath + "HostDescriptions.xml"))
                    {
                        XMLDoc.Load(datasPath + "HostDescriptions.xml");
                        XmlNodeList node1 = XMLDoc.SelectNodes("/CalvaBex");

                        string delpkAWL = PKAWL;
                        // IsPasswd records whether the requested clear happened for the current
                        // node; it is reset for each node before the checks.
                        bool IsPasswd = false;
                        XmlNode calvaBexNode = node1[0];
                        string username = string.Empty;
						username = RPCWebOpener.App.WebLoggedinUser;

						if (string.IsNullOrEmpty(username))
						{
							username = configSettingsKey.Read("userTopicID", "WebLauncher");
						}

						string userbyte = Convert.ToBase64String(Encoding.UTF8.GetBytes(username));
                        userbyte = System.Xml.XmlConvert.EncodeName(userbyte);
                        XmlNode usernode = calvaBexNode.SelectSingleNode(userbyte);

                        if (usernode != null && usernode.HasChildNodes)
                        {
                            foreach (XmlNode n in usernode.ChildNodes)
                            {
                                // Only nodes with three or more attributes are considered; the
                                // others stay out of the list, and therefore unchanged in the
                                // file.
                                if (n.Attributes.Count >= 3)
                                {
                                    IsPasswd = false;
                                    string details = string.Empty;
                                    // Trimmed, case-sensitive match against the host to clear.
                                    if (HostDes.Trim() == n.Attributes.GetNamedItem("Hostname").Value.Trim())
                                    {
                                        //Password
                                        if (n.Attributes.Count == 3 && !string.IsNullOrEmpty(n.Attributes.GetNamedItem("Hostkey").Value.Trim())
                                            && delpkAWL == "APC")
                                        {
                                            IsPasswd = true;
                                            // "host|" splits into two fields, so the entry is
                                            // rewritten with an empty Hostkey, which
                                            // ReadHostDescriptionsXML then skips.
                                            details = n.Attributes.GetNamedItem("Hostname").Value.Trim() + "|"
                                                + string.Empty;
                                        }
                                        //win user pass
                                        else if (n.Attributes.Count > 3)
                                        {
                                            if (!string.IsNullOrEmpty(n.Attributes.GetNamedItem("Hostwinuser").Value.Trim())
                                                || !string.IsNullOrEmpty(n.Attributes.GetNamedItem("Hostwinpass").Value.Trim()))
                                            {
                                                if (delpkAWL == "AWL")
                                                {
                                                    IsPasswd = true;
                                                    // "host||" splits into three fields, so the entry is
                                                    // rewritten without a Hostkey and with empty Windows
                                                    // values; ReadHostDescriptionsXML still returns its
                                                    // OSUser and OSPass keys, but with empty values.
                                                    details = n.Attributes.GetNamedItem("Hostname").Value.Trim() + "|"
                                                        + string.Empty + "|" + string.Empty;
                                                }
                                            }
                                        }
                                        // No matching clear: the host is carried over with its
                                        // stored values, exactly as the branches for other hosts
                                        // do.
                                        if (!IsPasswd)
                                        {
                                            if (n.Attributes.Count == 3 && !string.IsNullOrEmpty(n.Attributes.GetNamedItem("Hostkey").Value.Trim()))
                                            {
                                                details = n.Attributes.GetNamedItem("Hostname").Value.Trim() + "|"
                                                    + n.Attributes.GetNamedItem("Hostkey").Value.Trim();
                                            }
                                            //win user pass
                                            else if (n.Attributes.Count > 3)
                                            {
                                                if (!string.IsNullOrEmpty(n.Attributes.GetNamedItem("Hostwinuser").Value.Trim())
                                                    || !string.IsNullOrEmpty(n.Attributes.GetNamedItem("Hostwinpass").Value.Trim()))
                                                {
                                                    details = n.Attributes.GetNamedItem("Hostname").Value.Trim() + "|"
                                                        + n.Attributes.GetNamedItem("Hostwinuser").Value.Trim() + "|"
                                                        + n.Attributes.GetNamedItem("Hostwinpass").Value.Trim();
                                                }
                                            }
                                        }
                                    }
                                    else if (n.Attributes.Count == 3 && !string.IsNullOrEmpty(n.Attributes.GetNamedItem("Hostkey").Value.Trim()))
                                    {
                                        // Other hosts are copied with their encrypted values, as
                                        // in AddToHostDescriptionXML.
                                        details = n.Attributes.GetNamedItem("Hostname").Value.Trim() + "|"
                                            + n.Attributes.GetNamedItem("Hostkey").Value.Trim();
                                    }
                                    //win user pass
                                    else if (n.Attributes.Count > 3)
                                    {
                                        if (!string.IsNullOrEmpty(n.Attributes.GetNamedItem("Hostwinuser").Value.Trim())
                                            || !string.IsNullOrEmpty(n.Attributes.GetNamedItem("Hostwinpass").Value.Trim()))
                                        {
                                            details = n.Attributes.GetNamedItem("Hostname").Value.Trim() + "|"
                                                + n.Attributes.GetNamedItem("Hostwinuser").Value.Trim() + "|"
                                                + n.Attributes.GetNamedItem("Hostwinpass").Value.Trim();
                                        }
                                    }

                                    if (!string.IsNullOrEmpty(details))
                                    {
                                        HostDesc.Add(details);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    RPCWebOpener.Log.WriteErrorLog("Exception @ Delete: " + ex.Message.ToString());
                }
                try
                {
                    // An empty list skips the write and leaves the file unchanged, which includes
                    // the missing-file case. Otherwise every listed host, changed or not, is
                    // removed and appended again in list order.
                    if (HostDesc != null && HostDesc.Count > 0)
                    {
                        WriteHostDescriptionsXML(HostDesc, "modifyUser");
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
