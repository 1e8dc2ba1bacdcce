/*
 * Builds the byte frames sent to a PSP endpoint and reads the XML replies that come back. Almost
 * every outbound frame is the UTF-8 text "[PSPBm]", then an XML PSPEnvelope, then two trailer
 * bytes. The envelope carries either a PspResource element whose Uri attribute names a
 * MachineServices command, or a PspMethod element naming a service method with positional
 * Attributes children. Inbound bytes go through ReceiveData, which strips the framing and parses
 * the rest into an XmlDocument. The reader methods then pick values out of its PspMethodResponse,
 * PspResourceResponse or PspError child. The class keeps no state between calls, and nothing in it
 * enforces an order of requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Welnovel.Converter.Logger;
using System.Xml;
using System.Text;

namespace Welnovel.Periphery.Pal
{
    /// <summary>
    /// Has no fields, so every method depends only on its arguments.
    /// </summary>
    public class PalPspCommands
    {
        /// <summary>
        /// Produces one job per entry in vialNumbers, in list order, all bound to the same rack and
        /// scheduler method. An empty list yields an empty job list, and a repeated vial number
        /// yields a repeated job. Each job's parameters are the ones CreateJobElementByJob later
        /// writes as typed, xKey-tagged elements.
        /// </summary>
        public List<PalJob> CreateJobsList(List<int> vialNumbers, PalModule rack, string methodName)
        {
            List<PalJob> jobs = new List<PalJob>();

            foreach (int vialNumber in vialNumbers)
            {

               

                List<PalMethodParameter> parameters = new List<PalMethodParameter>();
               
                // The rack's Reference string is passed as the Uri-typed sampleRack value, so the
                // module must have been read with a Reference, as GetModules does.
                parameters.Add(new PalMethodParameter { Type = "Uri", xKey = "sampleRack", Value = rack.Reference });
                // For vial 3 this becomes an Int element with xKey sampleIndex and text 3 once
                // serialized.
                parameters.Add(new PalMethodParameter { Type = "Int", xKey = "sampleIndex", Value = vialNumber.ToString() });
               
                jobs.Add(new PalJob { xNS = "Scheduler", MethodName = methodName, Parameters = parameters });
            }

            return jobs;
        }

        public byte[] GetOpenResourceBytes(IPEndPoint remoteEP)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("Description", "PSP Console");
            param.Add("schedulerRole", "GC1");



            string uri = CreateOpenResourceCommandUri(remoteEP, "MachineServices", "Open", param);
            byte[] bytes = CreatePspOpenFrame(uri);
            return bytes;

        }

        /// <summary>
        /// Reads the Result attribute of the PspResourceResponse child of the reply's root. A null
        /// document gives an empty string. Together with CheckPspError, this is one of only two
        /// readers here that accept the null that ReceiveData returns on failure.
        /// </summary>
        public string GetClientId(System.Xml.XmlDocument xmlResponse)
        {
            if (xmlResponse == null)
            {
                return "";
            }

            XmlElement root = xmlResponse.DocumentElement;

            try
            {
                // If either the PspResourceResponse element or its Result attribute is missing,
                // SelectSingleNode returns null and the chained call throws. The catch below turns
                // that into an empty string.
                return root.SelectSingleNode("PspResourceResponse").SelectSingleNode("@Result").Value;
            }
            catch (Exception)
            {

                return "";   
            }
        }

        private string CreateOpenResourceCommandUri(IPEndPoint remoteEp, string resorcePath, string command, Dictionary<string, string> parameters)
        {
            StringBuilder uri = new StringBuilder();
            uri.Append("psp://");
            uri.Append(remoteEp.Address);
            if (remoteEp.Port > 1024 && remoteEp.Port < 65556)
            {
                uri.Append(":");
                uri.Append(remoteEp.Port);
            }
            uri.Append("/");
            // A null or empty resource path falls back to the segment "Default".
            uri.Append(String.IsNullOrEmpty(resorcePath) ? "Default" : resorcePath);
            uri.Append('/');
            uri.Append(command);
            // The "?" is added whenever the dictionary has keys, even if every value later turns
            // out to be null.
            if (parameters != null && parameters.Keys.Count > 0)
            {
                uri.Append("?");
                bool isFirst = true;
                foreach (KeyValuePair<string, string> keyValuePair in parameters)
                {
                    // Entries with a null value are skipped. isFirst only flips after something is
                    // written, so a skipped first entry doesn't leave a leading ";".
                    if (keyValuePair.Value != null)
                    {
                        if (!isFirst)
                        {
                            uri.Append(";");
                        }
                        uri.AppendFormat("{0}={1}", keyValuePair.Key, keyValuePair.Value);
                        isFirst = false;
                    }

                }
            }

            return uri.ToString();
        }
        /// <summary>
        /// Lays out the framing shared by all the PspResource and PspMethod builders in this class:
        /// the UTF-8 bytes of "[PSPBm]", then the UTF-8 XML text, then the two trailer bytes.
        /// ReceiveStringData strips a head of the same length and two trailing characters on the
        /// way in.
        /// </summary>
        private byte[] CreatePspOpenFrame(string uri)
        {
            byte[] bytes = new byte[0];
            string head = "[PSPBm]";
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(head)).ToArray();
            XDocument xml = new XDocument();
            XElement pspEnvelope = new XElement("PSPEnvelope");
            XElement pspResource = new XElement("PspResource");
            XAttribute attribute = new XAttribute("Uri", uri);
            pspResource.Add(attribute);
            pspEnvelope.Add(pspResource);
            xml.Add(pspEnvelope);

            // XDocument.ToString writes the envelope without an XML declaration, so the body
            // starts directly with the PSPEnvelope element.
            string body = xml.ToString();
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(body)).ToArray();
            // The same two trailer bytes close every framed message built here.
            byte[] tail = new byte[] { 0xF1, 0xFF };
            bytes = bytes.Concat(tail).ToArray();

            return bytes;
        }

        /// <summary>
        /// Same framing as CreatePspOpenFrame. The PspResource URI carries the Subscribe command
        /// plus a clientId query, such as the id GetClientId reads from an open reply.
        /// </summary>
        public byte[] CreatePspSubscribeFrame(IPEndPoint remoteEp, string clientId)
        {
            byte[] bytes = new byte[0];
            string head = "[PSPBm]";
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(head)).ToArray();
            XDocument xml = new XDocument();
            XElement pspEnvelope = new XElement("PSPEnvelope");
            XElement pspResource = new XElement("PspResource");

            string uri = CreateResourceCommandUri(remoteEp, "MachineServices", "Subscribe", clientId);



            XAttribute attribute = new XAttribute("Uri", uri);
            pspResource.Add(attribute);
            pspEnvelope.Add(pspResource);
            xml.Add(pspEnvelope);

            string body = xml.ToString();
            bytes = bytes.Concat(Encoding.UTF8.GetBytes((string)body)).ToArray();
            byte[] tail = new byte[] { 0xF1, 0xFF };
            bytes = bytes.Concat(tail).ToArray();

            return bytes;
        }

        /// <summary>
        /// Identical to the subscribe frame except that the command segment is Close.
        /// </summary>
        public byte[] CreatePspCloseResourceFrame(IPEndPoint remoteEp, string clientId)
        {
            byte[] bytes = new byte[0];
            string head = "[PSPBm]";
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(head)).ToArray();
            XDocument xml = new XDocument();
            XElement pspEnvelope = new XElement("PSPEnvelope");
            XElement pspResource = new XElement("PspResource");

            string uri = CreateResourceCommandUri(remoteEp, "MachineServices", "Close", clientId);



            XAttribute attribute = new XAttribute("Uri", uri);
            pspResource.Add(attribute);
            pspEnvelope.Add(pspResource);
            xml.Add(pspEnvelope);

            string body = xml.ToString();
            bytes = bytes.Concat(Encoding.UTF8.GetBytes((string)body)).ToArray();
            byte[] tail = new byte[] { 0xF1, 0xFF };
            bytes = bytes.Concat(tail).ToArray();

            return bytes;
        }

        /// <summary>
        /// The only resource frame without a query string: the URI ends right after the
        /// KillAllClients segment.
        /// </summary>
        public byte[] CreatePspKillAllClientsFrame(IPEndPoint remoteEp)
        {
            byte[] bytes = new byte[0];
            string head = "[PSPBm]";
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(head)).ToArray();
            XDocument xml = new XDocument();
            XElement pspEnvelope = new XElement("PSPEnvelope");
            XElement pspResource = new XElement("PspResource");

            string uri = CreateResourceCommandUri(remoteEp, "MachineServices", "KillAllClients");



            XAttribute attribute = new XAttribute("Uri", uri);
            pspResource.Add(attribute);
            pspEnvelope.Add(pspResource);
            xml.Add(pspEnvelope);

            string body = xml.ToString();
            bytes = bytes.Concat(Encoding.UTF8.GetBytes((string)body)).ToArray();
            byte[] tail = new byte[] { 0xF1, 0xFF };
            bytes = bytes.Concat(tail).ToArray();

            return bytes;
        }

        /// <summary>
        /// Same address, port and path rules as CreateOpenResourceCommandUri, but always ends in
        /// "?clientId=" followed by the id. An empty id, as GetClientId returns on failure, leaves
        /// the URI ending in "clientId=".
        /// </summary>
        private string CreateResourceCommandUri(IPEndPoint remoteEp, string resorcePath, string command, string clientId)
        {
            StringBuilder uri = new StringBuilder();
            uri.Append("psp://");
            uri.Append(remoteEp.Address);
            if (remoteEp.Port > 1024 && remoteEp.Port < 65556)
            {
                uri.Append(":");
                uri.Append(remoteEp.Port);
            }
            uri.Append("/");
            uri.Append(String.IsNullOrEmpty(resorcePath) ? "Default" : resorcePath);
            uri.Append('/');
            uri.Append(command);
            uri.Append("?clientId=");
            uri.Append(clientId);

            return uri.ToString();
        }

        /// <summary>
        /// Variant without any query part; the port and path rules are the same as in the other two
        /// URI builders.
        /// </summary>
        private string CreateResourceCommandUri(IPEndPoint remoteEp, string resorcePath, string command)
        {
            StringBuilder uri = new StringBuilder();
            uri.Append("psp://");
            uri.Append(remoteEp.Address);
            if (remoteEp.Port > 1024 && remoteEp.Port < 65556)
            {
                uri.Append(":");
                uri.Append(remoteEp.Port);
            }
            uri.Append("/");
            uri.Append(String.IsNullOrEmpty(resorcePath) ? "Default" : resorcePath);
            uri.Append('/');
            uri.Append(command);
            return uri.ToString();
        }

        /// <summary>
        /// Turns a QueryModules reply into PalModule objects. Each Module under
        /// PspMethodResponse/Result becomes one module, together with its Parameters children. A
        /// missing PspMethodResponse or Result yields an empty list instead of an exception.
        /// </summary>
        public List<PalModule> GetModules(XmlDocument xmlDocument)
        {
            XmlNode root = xmlDocument.DocumentElement.SelectSingleNode("PspMethodResponse");
            if (root == null)
            {
                return new List<PalModule>();
            }
            XmlNode result = root.SelectSingleNode("Result");
            if (result == null)
            {
                return new List<PalModule>();
            }
            XmlNodeList moduleData = result.SelectNodes("Module");
            if (moduleData == null)
            {
                return new List<PalModule>();
            }
            List<PalModule> modules = new List<PalModule>();
            foreach (XmlNode node in moduleData)
            {
                XmlNode parameters = node.SelectSingleNode("Parameters");
                List<PalModuleParam> moduleParams = new List<PalModuleParam>();
                // A module without a Parameters element still gets added, with an empty parameter
                // list.
                if (parameters != null)
                {
                    // Only children carrying an xKey attribute become parameters; the parameter
                    // value is the child's full inner text.
                    foreach (XmlNode p in parameters.ChildNodes)
                    {
                        string paramValue = p.InnerText;
                        XmlNode paramKeyAttribute = p.Attributes.GetNamedItem("xKey");
                        if (paramKeyAttribute != null)
                        {
                            string paramKey = paramKeyAttribute.Value;
                            moduleParams.Add(new PalModuleParam { xKey = paramKey, Value = paramValue });
                        }
                    }
                }
                // Each Module node must carry xNS, Type, Name and Reference attributes, because
                // .Value is read directly from the lookup result and a missing one throws.
                modules.Add(new PalModule
                {
                    xNS = node.SelectSingleNode("@xNS").Value,
                    Type = node.SelectSingleNode("@Type").Value,
                    Name = node.SelectSingleNode("@Name").Value,
                    Reference = node.SelectSingleNode("@Reference").Value,
                    Parameters = moduleParams
                });

            }
            return modules;
        }

        /// <summary>
        /// The Attributes children are positional. The module type string always comes first, and
        /// a trailing false flag is sent by leaving the element out rather than as "false". When
        /// includeChildren is true, the includeParameters Bool is always written first so each
        /// flag keeps its position.
        /// </summary>
        public byte[] CreatePspQueryModulesFrame(string typeOfModule, bool includeParameters = false, bool includeChildren = false)
        {
            byte[] bytes = new byte[0];
            string head = "[PSPBm]";
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(head)).ToArray();
            XDocument xml = new XDocument();
            XElement pspEnvelope = new XElement("PSPEnvelope");
            XElement pspMethod = new XElement("PspMethod");
            XAttribute methodNameAttribute = new XAttribute("Name", "QueryModules");
            XAttribute serviceAttribute = new XAttribute("Service", "ConfigurationService");
            pspMethod.Add(methodNameAttribute);
            pspMethod.Add(serviceAttribute);

            XElement attributes = new XElement("Attributes");
            XElement attrType = new XElement("String", typeOfModule);
            attributes.Add(attrType);
            // This check is what keeps the positions stable. For example, (type, false, true)
            // writes String, Bool false, Bool true, while (type, true, false) writes only String
            // and Bool true.
            if (includeParameters || includeChildren)
            {
                // A bool passed as XElement content is serialized by LINQ to XML as lowercase
                // "true"/"false". The StartBatchRun frame, by contrast, writes the literal text
                // "True".
                XElement attrIncludeParam = new XElement("Bool", includeParameters);
                attributes.Add(attrIncludeParam);
            }
            if (includeChildren)
            {
                XElement attrIncludeChildren = new XElement("Bool", includeChildren);
                attributes.Add(attrIncludeChildren);
            }
            pspMethod.Add(attributes);
            pspEnvelope.Add(pspMethod);
            xml.Add(pspEnvelope);

            string body = xml.ToString();
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(body)).ToArray();

           
            byte[] tail = new byte[] { 0xF1, 0xFF };
            bytes = bytes.Concat(tail).ToArray();

            return bytes;
        }

        /// <summary>
        /// Succeeds only when the Result text is exactly "True". The comparison is ordinal and
        /// case-sensitive, so "true" or padded text counts as not ready. A missing
        /// PspMethodResponse or Result also gives false.
        /// </summary>
        public bool IsSystemReady(XmlDocument xmlResponse)
        {
            XmlNode root = xmlResponse.DocumentElement.SelectSingleNode("PspMethodResponse");
            if (root == null)
            {
                return false;
            }

            XmlNode result = root.SelectSingleNode("Result");
            if (result == null)
            {
                return false;
            }

            return Object.Equals(result.InnerText, "True");
        }

        /// <summary>
        /// Same framing as CreatePspOpenFrame. This method call carries no Attributes element at
        /// all, only the method and service names.
        /// </summary>
        public byte[] CreatePspIsSystemReadyFrame()
        {
            byte[] bytes = new byte[0];
            string head = "[PSPBm]";
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(head)).ToArray();
            XDocument xml = new XDocument();
            XElement pspEnvelope = new XElement("PSPEnvelope");
            XElement pspMethod = new XElement("PspMethod");
            XAttribute methodNameAttribute = new XAttribute("Name", "IsSystemReady");
            XAttribute serviceAttribute = new XAttribute("Service", "SystemService");

            pspMethod.Add(methodNameAttribute);
            pspMethod.Add(serviceAttribute);

            pspEnvelope.Add(pspMethod);
            xml.Add(pspEnvelope);

            string body = xml.ToString();
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(body)).ToArray();


            byte[] tail = new byte[] { 0xF1, 0xFF };
            bytes = bytes.Concat(tail).ToArray();

            return bytes;
        }

        /// <summary>
        /// Applies the same exact "True" test as IsSystemReady to a HasScript reply.
        /// </summary>
        public bool HasScript(XmlDocument xmlResponse)
        {
            XmlNode root = xmlResponse.DocumentElement.SelectSingleNode("PspMethodResponse");
            if (root == null)
            {
                return false;
            }

            XmlNode result = root.SelectSingleNode("Result");
            if (result == null)
            {
                return false;
            }

            return Object.Equals(result.InnerText, "True");
        }

        /// <summary>
        /// Sends the script name as the single positional String attribute of
        /// SchedulerService.HasScript.
        /// </summary>
        public byte[] CreatePspHasScriptFrame(string scriptName)
        {
            byte[] bytes = new byte[0];
            string head = "[PSPBm]";
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(head)).ToArray();
            XDocument xml = new XDocument();
            XElement pspEnvelope = new XElement("PSPEnvelope");
            XElement pspMethod = new XElement("PspMethod");
            XAttribute methodNameAttribute = new XAttribute("Name", "HasScript");
            XAttribute serviceAttribute = new XAttribute("Service", "SchedulerService");

            pspMethod.Add(methodNameAttribute);
            pspMethod.Add(serviceAttribute);

            XElement attributes = new XElement("Attributes");
            XElement attrScriptName = new XElement("String", scriptName);
            attributes.Add(attrScriptName);

            pspMethod.Add(attributes);

            pspEnvelope.Add(pspMethod);
            xml.Add(pspEnvelope);

            string body = xml.ToString();
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(body)).ToArray();


            byte[] tail = new byte[] { 0xF1, 0xFF };
            bytes = bytes.Concat(tail).ToArray();

            return bytes;
        }

        /// <summary>
        /// Treats the add as done only when the Result text equals the script name exactly, with an
        /// ordinal, case-sensitive comparison. Any other text, or a missing element, yields false.
        /// </summary>
        public bool CheckAddScriptPerformed(XmlDocument xmlResponse, string scriptName)
        {
            bool isScriptAdded = false;
            XmlNode root = xmlResponse.DocumentElement.SelectSingleNode("PspMethodResponse");
            if (root == null)
            {
                return isScriptAdded;
            }

            XmlNode result = root.SelectSingleNode("Result");
            if (result == null)
            {
                return isScriptAdded;
            }
            
            if (Object.Equals(result.InnerText, scriptName))
            {
                return true;
            }
            return isScriptAdded;
        }

        /// <summary>
        /// Loads the whole script file into memory before framing it. A missing or unreadable file
        /// throws from File.ReadAllBytes, before any frame is built.
        /// </summary>
        public byte[] CreateAddScriptFrame(string scriptName, String scriptFilePath)
        {
            byte[] scriptBytes = File.ReadAllBytes(scriptFilePath);
            return CreateAddScriptFrame(scriptName, scriptBytes);
        }

        /// <summary>
        /// The positional attributes are the script name as String, then the script content as
        /// Base64 text in a Bytes element.
        /// </summary>
        public byte[] CreateAddScriptFrame(string scriptName, byte[] scriptBytes)
        {

            byte[] bytes = new byte[0];
            string head = "[PSPBm]";
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(head)).ToArray();
            XDocument xml = new XDocument();
            XElement pspEnvelope = new XElement("PSPEnvelope");
            XElement pspMethod = new XElement("PspMethod");
            XAttribute methodNameAttribute = new XAttribute("Name", "AddScript");
            XAttribute serviceAttribute = new XAttribute("Service", "SchedulerService");

            pspMethod.Add(methodNameAttribute);
            pspMethod.Add(serviceAttribute);

            XElement attributes = new XElement("Attributes");
            XElement attrScriptName = new XElement("String", scriptName);
            // The script bytes 0x01 0x02 0x03, for example, become the text "AQID".
            string base64String = Convert.ToBase64String(scriptBytes);
            XElement attrScriptBytes = new XElement("Bytes", base64String);

            attributes.Add(attrScriptName);
            attributes.Add(attrScriptBytes);
            pspMethod.Add(attributes);

            pspEnvelope.Add(pspMethod);
            xml.Add(pspEnvelope);

            string body = xml.ToString();
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(body)).ToArray();


            byte[] tail = new byte[] { 0xF1, 0xFF };
            bytes = bytes.Concat(tail).ToArray();

            return bytes;
        }

        /// <summary>
        /// Asks SchedulerService.HasMethod about one method name, passed as a single String
        /// attribute.
        /// </summary>
        public byte[] CreatePspHasMethodFrame(string methodName)
        {
            byte[] bytes = new byte[0];
            string head = "[PSPBm]";
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(head)).ToArray();
            XDocument xml = new XDocument();
            XElement pspEnvelope = new XElement("PSPEnvelope");
            XElement pspMethod = new XElement("PspMethod");
            XAttribute methodNameAttribute = new XAttribute("Name", "HasMethod");
            XAttribute serviceAttribute = new XAttribute("Service", "SchedulerService");

            pspMethod.Add(methodNameAttribute);
            pspMethod.Add(serviceAttribute);

            XElement attributes = new XElement("Attributes");
            XElement attrMethodName = new XElement("String", methodName);

            attributes.Add(attrMethodName);
            pspMethod.Add(attributes);

            pspEnvelope.Add(pspMethod);
            xml.Add(pspEnvelope);

            string body = xml.ToString();
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(body)).ToArray();


            byte[] tail = new byte[] { 0xF1, 0xFF };
            bytes = bytes.Concat(tail).ToArray();

            return bytes;
        }

        /// <summary>
        /// Same exact-"True" rule as IsSystemReady and HasScript, applied to the HasMethod reply.
        /// </summary>
        public bool HasMethod(XmlDocument xmlResponse)
        {
            bool isMethodFound = false;
            XmlNode root = xmlResponse.DocumentElement.SelectSingleNode("PspMethodResponse");
            if (root == null)
            {
                return isMethodFound;
            }

            XmlNode result = root.SelectSingleNode("Result");
            if (result == null)
            {
                return isMethodFound;
            }

            if (Object.Equals(result.InnerText, "True"))
            {
                return true;
            }
            return isMethodFound;
        }

        /// <summary>
        /// Positional attributes: the script name, then the new method name, then a
        /// ParameterCollection in the Common namespace whose Values element is deliberately left
        /// empty. The method is therefore created without parameter values, which
        /// CreatePspSetMethodParametersFrame can supply afterwards.
        /// </summary>
        public byte[] CreatePspCreateMethodFromScriptFrame(string scriptName, string newMethodName)
        {

            byte[] bytes = new byte[0];
            string head = "[PSPBm]";
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(head)).ToArray();
            XDocument xml = new XDocument();
            XElement pspEnvelope = new XElement("PSPEnvelope");
            XElement pspMethod = new XElement("PspMethod");
            XAttribute methodNameAttribute = new XAttribute("Name", "CreateMethodFromScript");
            XAttribute serviceAttribute = new XAttribute("Service", "SchedulerService");

            pspMethod.Add(methodNameAttribute);
            pspMethod.Add(serviceAttribute);

            XElement attributes = new XElement("Attributes");
            XElement attrScriptName = new XElement("String", scriptName);
            XElement attrMethodName = new XElement("String", newMethodName);
            XElement attrMethodParameters = new XElement("ParameterCollection");
            XAttribute namespaceParameterCollectionMethodAttribute = new XAttribute("xNS", "Common");
            attrMethodParameters.Add(namespaceParameterCollectionMethodAttribute);
            XElement parametersCollection = new XElement("Values");
            attrMethodParameters.Add(parametersCollection);

            attributes.Add(attrScriptName);
            attributes.Add(attrMethodName);
            attributes.Add(attrMethodParameters);
            pspMethod.Add(attributes);

            pspEnvelope.Add(pspMethod);
            xml.Add(pspEnvelope);

            string body = xml.ToString();
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(body)).ToArray();


            byte[] tail = new byte[] { 0xF1, 0xFF };
            bytes = bytes.Concat(tail).ToArray();

            return bytes;
        }

        /// <summary>
        /// Success is a PspMethodResponse whose Name attribute is CreateMethodFromScript and which
        /// has no text content at all. Any text inside the response, such as a Result value, makes
        /// this false.
        /// </summary>
        public bool CheckCreateMethodFromScriptPerformed(XmlDocument xmlResponse)
        {
            bool isMethodCreated = false;
            XmlNode root = xmlResponse.DocumentElement.SelectSingleNode("PspMethodResponse");
            if (root == null)
            {
                return isMethodCreated;
            }

            XmlAttribute nameAttribute = root.Attributes["Name"];
            
            if (nameAttribute == null)
            {
                return isMethodCreated;
            }
            // InnerText gathers the text of all descendants, so even whitespace-only content
            // counts as non-empty here.
            if (string.IsNullOrEmpty(root.InnerText) && string.Equals(nameAttribute.InnerText, "CreateMethodFromScript"))
            {
                return true;
            }
            return isMethodCreated;
        }

        /// <summary>
        /// Collects every ValidationMessage under PspMethodResponse/Result. A missing
        /// PspMethodResponse gives an empty list. When PspMethodResponse is present, Result must
        /// also exist, and each message must carry xNS, Topic and Message attributes, or the direct
        /// .Value access throws.
        /// </summary>
        public List<PalValidationMessage> GetPalValidationMessages(XmlDocument xmlResponse)
        {
            XmlNode root = xmlResponse.DocumentElement.SelectSingleNode("PspMethodResponse");
            if (root == null)
            {
                return new List<PalValidationMessage>();
            }
            XmlNodeList nodes = root.SelectSingleNode("Result").SelectNodes("ValidationMessage");
            List<PalValidationMessage> palValidationMessages = new List<PalValidationMessage>();
            foreach (XmlNode node in nodes)
            {
                palValidationMessages.Add(new PalValidationMessage{xNS = node.SelectSingleNode("@xNS").Value, Topic = node.SelectSingleNode("@Topic").Value,  Message = node.SelectSingleNode("@Message").Value});
            }
            return palValidationMessages;
        }

        /// <summary>
        /// Positional attributes: the method name as String, then a Common-namespace
        /// ParameterCollection holding one typed element per parameter. The reply is read with
        /// GetPalValidationMessages.
        /// </summary>
        public byte[] CreatePspValidateMethodFrame(string methodName, List<PalMethodParameter> methodParameters)
        {
            byte[] bytes = new byte[0];
            string head = "[PSPBm]";
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(head)).ToArray();
            XDocument xml = new XDocument();
            XElement pspEnvelope = new XElement("PSPEnvelope");
            XElement pspMethod = new XElement("PspMethod");
            XAttribute methodNameAttribute = new XAttribute("Name", "ValidateMethod");
            XAttribute serviceAttribute = new XAttribute("Service", "SchedulerService");

            pspMethod.Add(methodNameAttribute);
            pspMethod.Add(serviceAttribute);

            XElement attributes = new XElement("Attributes");
            XElement attrMethodName = new XElement("String", methodName);

            attributes.Add(attrMethodName);

            

            XElement attrMethodParameters = new XElement("ParameterCollection");
            XAttribute namespaceParameterCollectionMethodAttribute = new XAttribute("xNS", "Common");
            attrMethodParameters.Add(namespaceParameterCollectionMethodAttribute);
            XElement parametersCollection = new XElement("Values");



            // Parameters are written in list order. An empty list produces an empty Values
            // element.
            foreach (PalMethodParameter parameter in methodParameters)
            {
                XElement p = CreateElementByMethodParameter(parameter);
                parametersCollection.Add(p);
            }


            attrMethodParameters.Add(parametersCollection);
            attributes.Add(attrMethodParameters);
            pspMethod.Add(attributes);

            pspEnvelope.Add(pspMethod);
            xml.Add(pspEnvelope);

            string body = xml.ToString();
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(body)).ToArray();


            byte[] tail = new byte[] { 0xF1, 0xFF };
            bytes = bytes.Concat(tail).ToArray();

            return bytes;
        }

        /// <summary>
        /// Uses the parameter's Type as the element name. Type "Int", xKey "sampleIndex" and Value
        /// "3" give &lt;Int xKey="sampleIndex"&gt;3&lt;/Int&gt;. Type must therefore be a valid XML
        /// name, or the XElement constructor throws.
        /// </summary>
        private XElement CreateElementByMethodParameter(PalMethodParameter parameter)
        {
            XElement el = new XElement(parameter.Type, parameter.Value);
            XAttribute attribute = new XAttribute("xKey", parameter.xKey);
            el.Add(attribute);
            return el;
        }

        /// <summary>
        /// Builds the same body shape as CreatePspValidateMethodFrame; only the method name
        /// SetMethodParameters differs.
        /// </summary>
        public byte[] CreatePspSetMethodParametersFrame(string methodName, List<PalMethodParameter> methodParameters)
        {
            byte[] bytes = new byte[0];
            string head = "[PSPBm]";
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(head)).ToArray();
            XDocument xml = new XDocument();
            XElement pspEnvelope = new XElement("PSPEnvelope");
            XElement pspMethod = new XElement("PspMethod");
            XAttribute methodNameAttribute = new XAttribute("Name", "SetMethodParameters");
            XAttribute serviceAttribute = new XAttribute("Service", "SchedulerService");

            pspMethod.Add(methodNameAttribute);
            pspMethod.Add(serviceAttribute);

            XElement attributes = new XElement("Attributes");
            XElement attrMethodName = new XElement("String", methodName);

            attributes.Add(attrMethodName);



            XElement attrMethodParameters = new XElement("ParameterCollection");
            XAttribute namespaceParameterCollectionMethodAttribute = new XAttribute("xNS", "Common");
            attrMethodParameters.Add(namespaceParameterCollectionMethodAttribute);
            XElement parametersCollection = new XElement("Values");



            foreach (PalMethodParameter parameter in methodParameters)
            {
                XElement p = CreateElementByMethodParameter(parameter);
                parametersCollection.Add(p);
            }


            attrMethodParameters.Add(parametersCollection);
            attributes.Add(attrMethodParameters);
            pspMethod.Add(attributes);

            pspEnvelope.Add(pspMethod);
            xml.Add(pspEnvelope);

            string body = xml.ToString();
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(body)).ToArray();


            byte[] tail = new byte[] { 0xF1, 0xFF };
            bytes = bytes.Concat(tail).ToArray();

            return bytes;
        }

        /// <summary>
        /// Uses the same rule as CheckCreateMethodFromScriptPerformed (Name attribute matches and
        /// no text content), here with SetMethodParameters. The reply must contain a
        /// PspMethodResponse element, because root is dereferenced without a null check.
        /// </summary>
        public bool CheckSetMethodParametersPerformed(XmlDocument xmlResponse)
        {
            bool isMethodParametersSet = false;
            XmlNode root = xmlResponse.DocumentElement.SelectSingleNode("PspMethodResponse");

            XmlAttribute nameAttribute = root.Attributes["Name"];
            if (nameAttribute == null)
            {
                return isMethodParametersSet;
            }
            if (string.IsNullOrEmpty(root.InnerText) && string.Equals(nameAttribute.InnerText, "SetMethodParameters"))
            {
                return true;
            }
            return isMethodParametersSet;
        }

        /// <summary>
        /// The keep-alive is just the seven-character "[PSPBk]" marker, with no XML body and no
        /// trailer bytes.
        /// </summary>
        public byte[] CreatePspKeepAliveFrame()
        {
            byte[] bytes = new byte[0];
            string keepAlivePacket = "[PSPBk]";
            return System.Text.Encoding.UTF8.GetBytes(keepAlivePacket);
        }

        /// <summary>
        /// Positional attributes: a typed List of Job elements, one per job in enumeration order,
        /// followed by a Bool flag. The reply can be checked with CheckStartBatchRunPerformed and
        /// its job ids read with GetBatchJobIds.
        /// </summary>
        public byte[] CreatePspStartBatchRunFrame(IEnumerable<IPalJob> jobs)
        {
           byte[] bytes = new byte[0];
            string head = "[PSPBm]";
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(head)).ToArray();
            XDocument xml = new XDocument();
            XElement pspEnvelope = new XElement("PSPEnvelope");
            XElement pspMethod = new XElement("PspMethod");
            XAttribute methodNameAttribute = new XAttribute("Name", "StartBatchRun");
            XAttribute serviceAttribute = new XAttribute("Service", "SchedulerService");

            pspMethod.Add(methodNameAttribute);
            pspMethod.Add(serviceAttribute);

            XElement attributes = new XElement("Attributes");
            XElement attrJobsList = new XElement("List");
            // The xT attribute names the element type of the list; it is the literal string
            // List{Scheduler.Job}, braces included.
            XAttribute listTypeAttribute = new XAttribute("xT", "List{Scheduler.Job}");
            attrJobsList.Add(listTypeAttribute);

            foreach (IPalJob job in jobs)
            {
                XElement jobElement = CreateJobElementByJob(job);
                attrJobsList.Add(jobElement);
            }

            attributes.Add(attrJobsList);
            // Written as the string "True" rather than as a bool value, so the capital T is kept
            // in the XML.
            XElement attrTrueFlag = new XElement("Bool", "True");
            attributes.Add(attrTrueFlag);
            pspMethod.Add(attributes);

            pspEnvelope.Add(pspMethod);
            xml.Add(pspEnvelope);

            string body = xml.ToString();
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(body)).ToArray();


            byte[] tail = new byte[] { 0xF1, 0xFF };
            bytes = bytes.Concat(tail).ToArray();

            return bytes;
        }

        /// <summary>
        /// Returns the text of each String under PspMethodResponse/Result/JobIds, in document
        /// order. All three levels must exist, or the chained calls throw.
        /// </summary>
        public List<string> GetBatchJobIds(XmlDocument xmlResponse)
        {
            List<string> jobIds = new List<string>();
            XmlNode root = xmlResponse.DocumentElement.SelectSingleNode("PspMethodResponse");
            XmlNode result = root.SelectSingleNode("Result");
            XmlNode idList = result.SelectSingleNode("JobIds");
            foreach (XmlNode node in idList.SelectNodes("String"))
            {
                jobIds.Add(node.InnerText);
            }
            return jobIds;
        }

        /// <summary>
        /// Writes a Job element with xNS and MethodName attributes. The parameters sit under
        /// Parameters/Values and are built the same way as in CreateElementByMethodParameter. A
        /// CreateJobsList job for vial 3, for example, gives Values containing a Uri element with
        /// xKey sampleRack and an Int element with xKey sampleIndex and text 3.
        /// </summary>
        private XElement CreateJobElementByJob(IPalJob job)
        {
            XElement jobElement = new XElement("Job");
            XAttribute xNsAttrAttribute = new XAttribute ("xNS", job.xNS);
            XAttribute methodNameAttribute = new XAttribute("MethodName", job.MethodName);
            jobElement.Add(xNsAttrAttribute);
            jobElement.Add(methodNameAttribute);
            XElement attrJobParameters = new XElement("Parameters");
            XElement valueJobParameters = new XElement("Values");
            foreach (PalMethodParameter parameter in job.Parameters)
            {
                XElement p = new XElement(parameter.Type, parameter.Value);
                XAttribute attribute = new XAttribute("xKey", parameter.xKey);
                p.Add(attribute);
                valueJobParameters.Add(p);
            }
            attrJobParameters.Add(valueJobParameters);
            jobElement.Add(attrJobParameters);
            return jobElement;
        }

        /// <summary>
        /// Returns the ErrorMessage attribute of a PspError child of the root, or an empty string
        /// when there is none. The null-conditional operators let it take the null that ReceiveData
        /// returns on a parse failure.
        /// </summary>
        public string CheckPspError(XmlDocument xmlResponse)
        {
            XmlNode pspError = xmlResponse?.DocumentElement?.SelectSingleNode("PspError");
            if (pspError == null)
            {
                return "";
            }
            XmlAttribute pspErrorMessage = pspError.Attributes["ErrorMessage"];
            if (pspErrorMessage == null)
            {
                return "";
            }
            return pspErrorMessage.InnerText;
        }

        /// <summary>
        /// Counts the start as successful when the Result element carries a BatchId attribute, and
        /// then returns a fixed confirmation text. Otherwise it returns an empty string.
        /// PspMethodResponse must be present, since upperNode is used without a check.
        /// </summary>
        public string CheckStartBatchRunPerformed(XmlDocument xmlResponse)
        {
            XmlNode upperNode = xmlResponse.DocumentElement.SelectSingleNode("PspMethodResponse");
            XmlNode node = upperNode.SelectSingleNode("Result");
            
            if (node == null)
            {
                return "";
            }
            if (node.Attributes["BatchId"] == null)
            {
                return "";
            }
            return "Start batch was successful";
        }

        /// <summary>
        /// Returns true only when the HasCompleted attribute of PspMethodResponse/Result is exactly
        /// "True". Each node along the path must exist, or the chain throws.
        /// </summary>
        public bool GetJobInfo(XmlDocument xmlResponse)
        {
            XmlNode attrHasCompleted = xmlResponse.DocumentElement.SelectSingleNode("PspMethodResponse").SelectSingleNode("Result").SelectSingleNode("@HasCompleted");
            string hasCompletedStatus = attrHasCompleted.Value;

            if (hasCompletedStatus != "True")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns all the text under Result, or an empty string if Result is missing.
        /// PspMethodResponse itself must exist.
        /// </summary>
        public string GetJobInfoText(XmlDocument xmlResponse)
        {
            XmlNode infoResult = xmlResponse.DocumentElement.SelectSingleNode("PspMethodResponse").SelectSingleNode("Result");
            if (infoResult == null)
            {
                return "";
            }
            return infoResult.InnerText;
        }

        /// <summary>
        /// Asks SchedulerService.GetJobInfo about one job id, passed as a String, such as one
        /// returned by GetBatchJobIds.
        /// </summary>
        public byte[] CreatePspGetJobInfoFrame(string jobId)
        {
            byte[] bytes = new byte[0];
            string head = "[PSPBm]";
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(head)).ToArray();
            XDocument xml = new XDocument();
            XElement pspEnvelope = new XElement("PSPEnvelope");
            XElement pspMethod = new XElement("PspMethod");
            XAttribute methodNameAttribute = new XAttribute("Name", "GetJobInfo");
            XAttribute serviceAttribute = new XAttribute("Service", "SchedulerService");

            pspMethod.Add(methodNameAttribute);
            pspMethod.Add(serviceAttribute);

            XElement attributes = new XElement("Attributes");
            XElement attrScriptName = new XElement("String", jobId);

            attributes.Add(attrScriptName);
           
            pspMethod.Add(attributes);

            pspEnvelope.Add(pspMethod);
            xml.Add(pspEnvelope);

            string body = xml.ToString();
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(body)).ToArray();


            byte[] tail = new byte[] { 0xF1, 0xFF };
            bytes = bytes.Concat(tail).ToArray();

            return bytes;
        }

        /// <summary>
        /// Unlike most method frames here, this one targets ConfigurationService and sends no
        /// Attributes element.
        /// </summary>
        public byte[] CreatePspGetStatusMessageFrame()
        {
            byte[] bytes = new byte[0];
            string head = "[PSPBm]";
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(head)).ToArray();
            XDocument xml = new XDocument();
            XElement pspEnvelope = new XElement("PSPEnvelope");
            XElement pspMethod = new XElement("PspMethod");
            XAttribute methodNameAttribute = new XAttribute("Name", "GetStatusMessage");
            XAttribute serviceAttribute = new XAttribute("Service", "ConfigurationService");
          
            pspMethod.Add(methodNameAttribute);
            pspMethod.Add(serviceAttribute);

            pspEnvelope.Add(pspMethod);
            xml.Add(pspEnvelope);

            string body = xml.ToString();
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(body)).ToArray();


            byte[] tail = new byte[] { 0xF1, 0xFF };
            bytes = bytes.Concat(tail).ToArray();

            return bytes;
        }

        /// <summary>
        /// Returns Result's full text. PspMethodResponse and Result must both exist, or this
        /// throws.
        /// </summary>
        public string GetStatus(XmlDocument xmlResponse)
        {
            return xmlResponse.DocumentElement.SelectSingleNode("PspMethodResponse").SelectSingleNode("Result").InnerText;
        }

        /// <summary>
        /// Takes no arguments: SchedulerService.AbortRun is sent with no Attributes element.
        /// </summary>
        public byte[] CreatePspAbortRunFrame()
        {
            byte[] bytes = new byte[0];
            string head = "[PSPBm]";
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(head)).ToArray();
            XDocument xml = new XDocument();
            XElement pspEnvelope = new XElement("PSPEnvelope");
            XElement pspMethod = new XElement("PspMethod");
            XAttribute methodNameAttribute = new XAttribute("Name", "AbortRun");
            XAttribute serviceAttribute = new XAttribute("Service", "SchedulerService");

            pspMethod.Add(methodNameAttribute);
            pspMethod.Add(serviceAttribute);

            pspEnvelope.Add(pspMethod);
            xml.Add(pspEnvelope);

            string body = xml.ToString();
            bytes = bytes.Concat(System.Text.Encoding.UTF8.GetBytes(body)).ToArray();


            byte[] tail = new byte[] { 0xF1, 0xFF };
            bytes = bytes.Concat(tail).ToArray();

            return bytes;
        }

        /// <summary>
        /// Unwraps a received frame and parses its XML. Any failure, whether framing that is too
        /// short or malformed XML, is logged and turned into a null return. Among the readers here,
        /// only GetClientId and CheckPspError accept that null.
        /// </summary>
        public XmlDocument ReceiveData(Byte[] data)
        {
            try
            {
                string returnData = ReceiveStringData(data);
                XmlDocument xmlDoc = new XmlDocument();
                // With XmlResolver set to null, LoadXml doesn't fetch external DTDs or entities
                // referenced by the payload.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(returnData);
                return xmlDoc;
            }
            catch (Exception e)
            {

                // The exception is logged with this instance as its source, and is not rethrown.
                EventsLogger.Error(this, e, e.Message);
                return null;
            }
        }


        /// <summary>
        /// Decodes the whole buffer as UTF-8, drops the first seven characters (the length of the
        /// frame head) and the last two characters. The decoded text must be at least nine
        /// characters long: anything shorter makes Substring throw. That exception propagates to
        /// ReceiveData when called from there.
        /// </summary>
        public string ReceiveStringData(Byte[] data)
        {
            StringBuilder response = new StringBuilder();

            response.Append(System.Text.Encoding.UTF8.GetString(data, 0, data.Length));

            string receivedContent = response.ToString();
            // For "[PSPBm]<a/>XY" this leaves "<a/>XY", and the next step leaves "<a/>".
            receivedContent = receivedContent.Substring(7);
            receivedContent = receivedContent.Substring(0, receivedContent.Length - 2);

            return receivedContent;
        }

        public IPEndPoint GetAddressInfo(string connectionInfo)
        {
            char splitter = ':';
            string[] addressInfo = connectionInfo.Split(splitter);
            string ipAddress = addressInfo[0];
            // Non-numeric port text throws from Convert.ToInt32, and an out-of-range port throws
            // from the IPEndPoint constructor.
            int port = Convert.ToInt32(addressInfo[1]);
            return new IPEndPoint(IPAddress.Parse(ipAddress), port);
        }
    }
}
