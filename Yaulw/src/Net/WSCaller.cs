/*
 * Calls a SOAP web service through a client proxy built at run time. It downloads the WSDL from
 * the service URL plus "?wsdl", imports it into a CodeDOM graph, compiles that to an assembly,
 * then creates the proxy type named by the service name and invokes its method by reflection. The
 * constructor builds the assembly at once and records every exported type by full name, and
 * MakeSoapMethodCall looks the service up in that record before invoking. A failed call sets a
 * flag, so the next WebServiceAvailable read discards the assembly and rebuilds it from a fresh
 * download. Build failures are swallowed and leave the assembly null, which later shows up as a
 * failed call.
 */
using System;
using System.Collections.Generic;

using System.Net;

using System.CodeDom;
using System.CodeDom.Compiler;
using System.Reflection; // just for assemblies

using System.Xml; // encodings and serialization options
using System.Xml.Serialization; // importer

using System.Web.Services.Description;


namespace Yaulw.Net
{
    /// <summary>
    /// 1. Read wsdl from url and add webreference - NOT ANYMORE
    /// 2. Connect to webservice
    /// 3. Create Assembly of webservice using importer with parameters
    /// 4. Call method of webservice as filled by user of this class
    /// 
    /// Example:
    /// - WSCaller wsCaller = new WSCaller("TestWebServiceReference", "http://localhost:14294/TestWebService/TestServices.asmx");
    /// - object[] parameters = new object[] { "CDC387-DD9821","WKL" };
    /// - bool bCallSuccess = false;
    /// - string result = wsCaller.MakeSoapMethodCall<string>("InsertPOC", parameters, out bCallSuccess, null);
    /// - txtEndResult.Text = result;
    /// </summary>
    public class WSCaller
    {
        private string _ServiceName = "";
        private string _Url = "";
        /// <summary>
        /// Null until a build succeeds, and null again after a failed build, since each build step
        /// returns null on any exception.
        /// </summary>
        private Assembly _webServiceAssembly = null;

        private List<string> _services = new List<string>();
        /// <summary>
        /// Holds the exported types of the compiled proxy keyed by full name. The generated code
        /// goes into an unnamed namespace, so a key is just the proxy class name, and the service
        /// name given to the constructor must match it.
        /// </summary>
        private Dictionary<string, Type> _availableTypes = new Dictionary<string, Type>();

        /// <summary>
        /// Set by any exception in MakeSoapMethodCall and cleared only by a successful rebuild.
        /// While it is set, the next CreateAssemblyFromWebServiceDescription call discards the
        /// current assembly.
        /// </summary>
        private bool _InvokeMethodErrorWasThrown = false;

        /// <summary>
        /// Both arguments must be non-empty. The assembly is built here, but a failed build does
        /// not throw, so construction succeeds even when the service cannot be reached.
        /// </summary>
        public WSCaller(string ServiceName, string ServiceUrl)
        {
            if (!String.IsNullOrEmpty(ServiceName) && !String.IsNullOrEmpty(ServiceUrl))
            {
                _ServiceName = ServiceName;
                _Url = ServiceUrl;

                // attempt to bind up web service now..
                CreateAssemblyFromWebServiceDescription();
            }
            else
                throw new ArgumentNullException("Service Name or Service Url can not be Null or Empty");
        }

        public bool WebServiceAvailable
        {
            // Each read may rebuild the assembly: always when it is still null, and also after a
            // failed call. So this getter can block on a WSDL download and a compile.
            get
            {
                // update...
                CreateAssemblyFromWebServiceDescription();

                return (_webServiceAssembly != null);
            }
        }

        /// <summary>
        /// Returns default(T) with bCallSuccess false if the service type is unknown, if the proxy
        /// declares no public instance methods, or if anything throws. Only thrown errors reach the
        /// optional exception delegate and mark the assembly for rebuild. Example: after a timeout,
        /// the next WebServiceAvailable read recompiles from the WSDL.
        /// </summary>
        public T MakeSoapMethodCall<T>(string MethodName, object[] parameters, out bool bCallSuccess, Other.DelegateCollection.Void_Param1_Exception_Func exception)
        {
            try
            {
                // get methods of service
                List<string> methods = this.EnumerateServiceMethods(_ServiceName);

                if (methods.Count > 0)
                {
                    T ret = this.InvokeMethod<T>(_ServiceName, MethodName, parameters);
                    bCallSuccess = true;
                    return ret; // return the method value...
                }
            }
            catch (Exception e)
            {
                _InvokeMethodErrorWasThrown = true;
                if (exception != null)
                    exception(e);
            }

            // return default value...
            bCallSuccess = false;
            return default(T);
        }



        /************************** PRIVATE METHODS *******************************/
        private void CreateAssemblyFromWebServiceDescription()
        {
            // Dropping the assembly after a failed call makes the null branch below rebuild it.
            if (_InvokeMethodErrorWasThrown)
                if (_webServiceAssembly != null)
                    _webServiceAssembly = null;

            // get a web service assembly by building it up from wsdl
            // http://localhost/TestWebService/TestServices.asmx?wsdl
            if (_webServiceAssembly == null)
            {
                _webServiceAssembly = BuildAssemblyFromWSDL(new Uri(_Url));

                if (_webServiceAssembly != null)
                {
                    // Clearing matters on a rebuild, because Dictionary.Add throws on a full name
                    // left over from the previous assembly.
                    _InvokeMethodErrorWasThrown = false; // wiped off mistakes..?

                    // start over with the types of the rebuilt assembly
                    _services.Clear();
                    _availableTypes.Clear();

                    // ok now we have assembly..
                    // search for types..
                    Type[] types = _webServiceAssembly.GetExportedTypes();

                    foreach (Type t in types)
                    {
                        _services.Add(t.FullName);
                        _availableTypes.Add(t.FullName, t);
                    }
                }
            }
        }

        private List<string> EnumerateServiceMethods(string serviceName)
        {
            List<string> methods = new List<string>();

            // available names?
            if (!_availableTypes.ContainsKey(serviceName))
            {
                // Also reached when the build failed, because the type map is then empty.
                // MakeSoapMethodCall catches it.
                throw new Exception("Service Not Available");
            }

            Type webService = _availableTypes[serviceName];

            // DeclaredOnly leaves out methods inherited from the proxy's base classes, so only
            // methods the generated proxy itself declares are counted.
            MethodInfo[] MethodList = webService.GetMethods(
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);

            foreach (MethodInfo methodInfo in MethodList)
                methods.Add(methodInfo.Name);

            return methods;
        }

        private T InvokeMethod<T>(
            string serviceName, string methodName, params object[] args)
        {
            // some basic error checking
            object webServiceClass = null;
            Type webServiceType = null;

            try
            {
                // CreateInstance returns null for an unknown type name, so GetType then throws.
                // The message of either failure is rewrapped with a note on creation.
                webServiceClass = _webServiceAssembly.CreateInstance(serviceName);
                webServiceType = webServiceClass.GetType();
            }
            catch (Exception e)
            {
                // only understand programming errors
                throw new Exception(e.Message + " Creation of webServiceAssembly Failed");
            }

            // With Expect100Continue off for this endpoint, POSTs send their body at once instead
            // of first waiting for a 100 Continue reply. This holds for every request to that
            // service point in the process.
            ServicePoint srvPoint = ServicePointManager.FindServicePoint(new Uri(_Url));
            if (srvPoint.Expect100Continue == true)
            {
                srvPoint.Expect100Continue = false;
            }

            // The cast throws when the returned value is not a T, and MakeSoapMethodCall catches
            // that like any other failure.
            return (T)webServiceType.InvokeMember(methodName,
                BindingFlags.InvokeMethod, null, webServiceClass, args);
        }

        private Assembly BuildAssemblyFromWSDL(Uri webServiceUri)
        {
            try
            {
                if (String.IsNullOrEmpty(webServiceUri.ToString()))
                    throw new Exception("Web Service Not Found");

                // The WSDL address is built by appending "?wsdl" to the service URL text.
                ServiceDescriptionImporter descriptionImporter = BuildServiceDescriptionImporter(webServiceUri.ToString() + "?wsdl");

                // If the importer could not be built it arrives here as null. CompileAssembly then
                // fails inside its own try, and null is returned.
                return CompileAssembly(descriptionImporter);
            }
            catch (Exception)
            {
            }

            return null;
        }

        private ServiceDescriptionImporter BuildServiceDescriptionImporter(string wsdlUrl)
        {
            try
            {
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                // DTDs are refused and no resolver is set, so parsing the downloaded WSDL fetches
                // no external entities or documents.
                readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                readerSettings.XmlResolver = null;
                // closing the reader closes the download stream as well
                readerSettings.CloseInput = true;
                ServiceDescription serviceDescription;
                using (WebClient webClient = new WebClient())
                using (XmlReader reader = XmlReader.Create(webClient.OpenRead(wsdlUrl), readerSettings))
                    serviceDescription = ServiceDescription.Read(reader);

                ServiceDescriptionImporter serviceDescriptionImporter = new ServiceDescriptionImporter();
                // Generates a client-side SOAP proxy whose data types expose properties rather
                // than public fields.
                serviceDescriptionImporter.ProtocolName = "Soap";
                serviceDescriptionImporter.AddServiceDescription(serviceDescription, null, null);
                serviceDescriptionImporter.Style = ServiceDescriptionImportStyle.Client;
                serviceDescriptionImporter.CodeGenerationOptions = CodeGenerationOptions.GenerateProperties;

                return serviceDescriptionImporter;
            }
            catch (Exception)
            {
            }

            return null;
        }

        private Assembly CompileAssembly(ServiceDescriptionImporter descriptionImporter)
        {
            try
            {
                CodeNamespace codeNamespace = new CodeNamespace();

                CodeCompileUnit codeCompileUnit = new CodeCompileUnit();
                codeCompileUnit.Namespaces.Add(codeNamespace);

                ServiceDescriptionImportWarnings importWarning = descriptionImporter.Import(codeNamespace, codeCompileUnit);

                // Any import warning at all rejects the WSDL and yields a null assembly.
                if (importWarning != 0)
                    throw new Exception("Invalid WSDL");

                CodeDomProvider codeDomProvider = CodeDomProvider.CreateProvider("CSharp");
                string[] assemblyReferences = new string[2] { "System.Web.Services.dll", "System.Xml.dll" };
                CompilerParameters compilerParameters = new CompilerParameters(assemblyReferences);

                CompilerResults results = codeDomProvider.CompileAssemblyFromDom(compilerParameters, codeCompileUnit);
                // Any entry in the results, warnings included, rejects the compiled assembly.
                foreach (CompilerError error in results.Errors)
                {
                    throw new Exception("Compilation Error Creating Assembly");
                }

                return results.CompiledAssembly;
            }
            catch (Exception)
            {
            }

            return null;

        }
    }
}
