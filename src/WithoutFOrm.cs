/*
 * Moves HR data between a set of SQL Server databases, a remote HTTP API and a GED document store,
 * and also updates the application itself. Most entry points first read their settings from small
 * XML files under data/: server credentials, API URL and key, the list of database names, and the
 * export and GED folders. A missing file leaves those values empty. synchroData reads companies,
 * reference codes, establishments, employees and absence types from every listed database into
 * JObject lists and PUTs each list to its own API route. GenerateExport turns the API's absence
 * response into CSV files, and TestEukles and SendEukles fetch GED settings and a token, then
 * check or upload the PDFs waiting in per-database folders. The static helpers each wrap one HTTP
 * call, and the isForm flag decides whether message boxes appear, so one code path serves both
 * interactive and unattended runs.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;
using System.Text.RegularExpressions;
using Ionic.Zip;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PelvaRix
{
    /// <summary>
    /// Has no fields of its own. Each method builds its own HttpClient and SQL connections. The
    /// only state shared between calls is the static token on FormPrincipal: GetTokenGed writes it,
    /// and sendFileGed and TestEukles read it.
    /// </summary>
    public class WithoutFOrm
    {
        /// <summary>
        /// Builds a SQL Server login connection string by concatenation and tries to open it. On
        /// SqlException the connection is still returned, unopened; with isForm a message box
        /// reports the failure, otherwise nothing does. The caller's first ExecuteReader on that
        /// connection then throws InvalidOperationException. synchroData opens a fresh connection
        /// per query and closes it after reading.
        /// </summary>
        public SqlConnection connexionserversql(string SQLServer, string nameBase, string SQLLogin, string SQLPassword, bool isForm)
        {
            // For server S, base B, login L and password P this yields "Data Source= S;Initial
            // Catalog=B;user Id=L;Password=P".
            var dbPath = "Data Source= " + SQLServer + ";Initial Catalog=" + nameBase + ";user Id=" + SQLLogin + ";Password=" + SQLPassword;
            SqlConnection con = new SqlConnection(dbPath);
            try
            {
                con.Open();
            }
            catch (SqlException)
            {
                if (isForm)
                    MessageBox.Show("Erreur de connexion SQL vérifier les paramétres");
            }
            return con;
        }
        /// <summary>
        /// Runs the full push to the API in three phases: load settings, read every listed database
        /// into in-memory lists, then PUT each list in a fixed order (companies, references,
        /// establishments, users, events, counters). When isForm is true, progressBarSynchro must
        /// be non-null, because it is written at each step. Failures in the PUT phase are collected
        /// in error and shown once at the end rather than stopping the run. It is declared async
        /// but awaits nothing and blocks on each HTTP call, so it finishes synchronously on the
        /// caller's thread.
        /// </summary>
        public async Task synchroData(bool isForm, ProgressBar progressBarSynchro = null)
        {
            // The bar goes 5, 5, 10 during setup and 40 once all databases are read. It then moves
            // to 50, 60, 70, 90, 95 and 100 as each PUT returns 200; a PUT that does not return
            // 200 skips its step.
            if (isForm)
                progressBarSynchro.Value = 5;
            // Settings default to empty strings. An empty URL makes new Uri throw
            // UriFormatException further down, outside any try, which ends the run before any
            // database is read.
            var nomabase = "";
            var servernameSql = "";
            var loginSql = "";
            var pasworldSql = "";
            var constsage = "";
            string pathxmldata = "data/databdd.xml";
            // Scans the whole document. IsStartElement tests the current element's name and
            // ReadString returns its text, so if a tag occurs more than once, the last occurrence
            // wins.
            if (File.Exists(pathxmldata))
            {
                XmlReader xmlReader = XmlReader.Create(pathxmldata);
                while (xmlReader.Read())
                {
                    if (xmlReader.IsStartElement("serverbdd"))
                    {
                        servernameSql = xmlReader.ReadString();
                    }
                    if (xmlReader.IsStartElement("loginbdd"))
                    {
                        loginSql = xmlReader.ReadString();
                    }
                    if (xmlReader.IsStartElement("passwordbdd"))
                    {
                        pasworldSql = xmlReader.ReadString();
                    }
                }
                xmlReader.Close();
            }
            var urlapi = "";
            var keyapi = "";
            string pathxmldataapi = "data/dataapi.xml";
            // urlapi becomes the HttpClient base address, and keyapi is sent on every request as a
            // "key" header.
            if (File.Exists(pathxmldataapi))
            {
                XmlReader xmlReader = XmlReader.Create(pathxmldataapi);
                while (xmlReader.Read())
                {
                    if (xmlReader.IsStartElement("urlapi"))
                    {
                        urlapi = xmlReader.ReadString();
                    }
                    if (xmlReader.IsStartElement("keyapi"))
                    {
                        keyapi = xmlReader.ReadString();
                    }
                }
                xmlReader.Close();
            }
            string pathxmldatalist = "data/datalistbdd.xml";
            List<string> Listbase = new List<string>();
            // Each <base> element adds one database name, in file order, and duplicates are kept,
            // so a name listed twice is read and sent twice. With a missing or empty list no
            // database is read and every PUT sends an empty JSON array.
            if (File.Exists(pathxmldatalist))
            {
                XmlReader xmlReader = XmlReader.Create(pathxmldatalist);
                while (xmlReader.Read())
                {
                    if (xmlReader.IsStartElement("base"))
                    {
                        Listbase.Add(xmlReader.ReadString());
                    }
                }
                xmlReader.Close();
            }
            if (isForm)
                progressBarSynchro.Value = 5;
            // One list per API route. Every entry built below carries namebase, so rows from all
            // databases can share one list and still be traced to their source.
            List<JObject> ListSociete = new List<JObject>();
            List<JObject> Listgenericref = new List<JObject>();
            List<JObject> Listetab = new List<JObject>();
            List<JObject> Listholyday = new List<JObject>();
            List<JObject> Listusers = new List<JObject>();
            List<JObject> Listevennoement = new List<JObject>();
            List<JObject> ListCompteurSynchro = new List<JObject>();
            List<JObject> ListCompteur = new List<JObject>();
            if (isForm)
                progressBarSynchro.Value = 10;
            var client = new HttpClient();
            client.BaseAddress = new Uri(urlapi);
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Add("key", keyapi);
            client.DefaultRequestHeaders.Accept.Add(
            new MediaTypeWithQualityHeaderValue("application/json"));
            // Collects one French message per failed step. All of them are shown together at the
            // end, but only when isForm is true.
            string error = "";
            client.DefaultRequestHeaders.Accept.Add(
            new MediaTypeWithQualityHeaderValue("application/json"));
            try
            {
                // Blocks until the counter list arrives. The body is read whatever the status
                // code. An error page returns non-empty text that then fails JArray.Parse, and the
                // catch below shows the same URL/identification message it shows for a network
                // failure.
                var testData = GetCompteurApi(client).GetAwaiter().GetResult();
                if (testData != "")
                {
                   

                    // Expects a JSON array of objects. For each object the id, code and type
                    // values are copied as strings into a new JObject, and other properties are
                    // ignored. Example: {"id":3,"code":"CP","type":"x","extra":1} becomes
                    // {"id":"3","code":"CP","type":"x"}.
                    foreach (JObject item in JArray.Parse(testData))
                    {
                        dynamic ObjCompteur = new JObject();
                        foreach (var p in item)
                        {

                            if (p.Key == "id")
                                ObjCompteur.id = p.Value.ToString();
                            if (p.Key == "code")
                                ObjCompteur.code = p.Value.ToString();
                            if (p.Key == "type")
                                ObjCompteur.type = p.Value.ToString();
                           

                        }
                        ListCompteur.Add(ObjCompteur);
                    }

                }
                else
                    error += "Erreur compteur ou accés api";
            }
            catch(Exception ex)
            {
                // A failure here does not stop the run; the database reads and PUTs below still
                // happen.
                if (isForm)
                    System.Windows.Forms.MessageBox.Show("Erreur d'URL ou d'identification ");
            }
            
            // rempli succesivement
            foreach (var bdd in Listbase)
            {
//---------------------------------------SOCIETE-----------------------------------------------------
                nomabase = bdd;
                // Databases are visited in list order and queried section by section. Each query
                // opens a fresh connection with the shared credentials; only the catalog changes.
                // A SQL error in any query is not caught here, so it ends synchroData before any
                // PUT is sent.
                var conn = connexionserversql(servernameSql, nomabase, loginSql, pasworldSql, isForm);
                // Only rows flagged main=1 are read. Columns wrapped in ISNULL arrive as ""
                // instead of NULL. CompanyCivility and CompanyName are not wrapped and must be
                // non-NULL, because GetString throws on a NULL value.
                SqlDataReader dr = new SqlCommand("select ISNULL(Address_Address1,'') as Rue1,ISNULL(Address_Address2,'') as Rue2,CompanyCivility AS FormeJuridique,CompanyName As RaisonSocial,ISNULL(Address_ZipCode,'') as CodePostal,ISNULL(Address_City,'') as  Commune,ISNULL(Contact_Phone,'') as Telephone1 from TimelessSociety where main=1", conn).ExecuteReader();
                string rue1 = "", rue2 = "", formejuridique = "", raisonsocial = "", codepost = "", commune = "", telephone = "";

                // If several main rows exist, each becomes its own company entry; with none, this
                // database adds nothing to ListSociete.
                while (dr.Read())
                {
                    rue1 = dr.GetString(0);
                    rue2 = dr.GetString(1);
                    formejuridique = dr.GetString(2);
                    raisonsocial = dr.GetString(3);
                    codepost = dr.GetString(4);
                    commune = dr.GetString(5);
                    telephone = dr.GetString(6);
                    // The locals above are overwritten on every row, so each JObject holds exactly
                    // the values of the row just read.
                    dynamic Objsociete = new JObject();
                    Objsociete.namebase = bdd;
                    Objsociete.rue1 = rue1;
                    Objsociete.rue2 = rue2;
                    Objsociete.raisonsocial = raisonsocial;
                    Objsociete.formjur = formejuridique;
                    Objsociete.codepost = codepost;
                    Objsociete.commune = commune;
                    Objsociete.telephone = telephone;
                    ListSociete.Add(Objsociete);

                }
                // Closing the connection also ends the reader opened on it, so dr can be
                // reassigned to the next query.
                conn.Close();
//---------------------------------------GENERIC-----------------------------------------------------
                //category standard
                string libelle = "";
                string code = "";
                conn = connexionserversql(servernameSql, nomabase, loginSql, pasworldSql, isForm);

                // Category codes are added without the empty-code check that the three following
                // sections apply, so a row with an empty Code is still sent.
                dr = new SqlCommand("select Code AS Code,Description as Intitule  from [dbo].[CategoryStatusSystem]", conn).ExecuteReader();
                while (dr.Read())
                {
                    code = dr.GetString(0);
                    libelle = dr.GetString(1);
                    dynamic ObjGen = new JObject();
                    ObjGen.namebase = bdd;
                    ObjGen.code = code;
                    ObjGen.name = libelle;
                    // The type tag tells the receiver which kind of reference an entry is. All
                    // four kinds ("categorie", "fonction", "service", "qualite") travel in the
                    // single Listgenericref array.
                    ObjGen.type = "categorie";
                    Listgenericref.Add(ObjGen);

                }
                conn.Close();
                // fonction
                libelle = "";
                code = "";
                conn = connexionserversql(servernameSql, nomabase, loginSql, pasworldSql, isForm);

                // The code and Description columns must be non-NULL text, because they are read
                // with GetString.
                dr = new SqlCommand("select code,Description as Intitule from PcsEseCodeComplement", conn).ExecuteReader();
                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        code = dr.GetString(0);
                        libelle = dr.GetString(1);
                        // Rows are skipped when the code is empty, or when bdd is empty because
                        // the list file had an empty <base/> element.
                        if (code != "" && bdd != "")
                        {
                            dynamic ObjGen = new JObject();
                            ObjGen.namebase = bdd;
                            ObjGen.code = code;
                            ObjGen.name = libelle;
                            ObjGen.type = "fonction";
                            Listgenericref.Add(ObjGen);
                        }
                    }
                }
                conn.Close();

                // service
                libelle = "";
                code = "";
                conn = connexionserversql(servernameSql, nomabase, loginSql, pasworldSql, isForm);
                dr = new SqlCommand("select code,Description as Intitule from Service", conn).ExecuteReader();
                while (dr.Read())
                {
                    code = dr.GetString(0);
                    libelle = dr.GetString(1);
                    if (code != "" && bdd != "")
                    {
                        dynamic ObjGen = new JObject();
                        ObjGen.namebase = bdd;
                        ObjGen.code = code;
                        ObjGen.name = libelle;
                        ObjGen.type = "service";
                        Listgenericref.Add(ObjGen);
                    }
                }
                conn.Close();
                // qualité
                libelle = "";
                code = "";
                conn = connexionserversql(servernameSql, nomabase, loginSql, pasworldSql, isForm);
                // Same shape and filtering as the service section, tagged "qualite".
                dr = new SqlCommand("select code,Description as Intitule from [dbo].[PcsEseCode]", conn).ExecuteReader();
                while (dr.Read())
                {
                    code = dr.GetString(0);
                    libelle = dr.GetString(1);
                    if (code != "" && bdd != "")
                    {
                        dynamic ObjGen = new JObject();
                        ObjGen.namebase = bdd;
                        ObjGen.code = code;
                        ObjGen.name = libelle;
                        ObjGen.type = "qualite";
                        Listgenericref.Add(ObjGen);
                    }
                }
                conn.Close();
//---------------------------------------ETABLISSEMENT-----------------------------------------------------
                libelle = "";
                code = "";
                rue1 = "";
                rue2 = "";
                codepost = "";
                commune = "";
                telephone = "";
                string activite = "";
                conn = connexionserversql(servernameSql, nomabase, loginSql, pasworldSql, isForm);
                // Every company row becomes an establishment, not only the main=1 rows, with
                // OwnerUCode cast to text as its code and the Naf caption as its activity. The
                // inner join drops rows whose NafApeCode has no matching Naf id. CompanyName and
                // Naf.Caption must be non-NULL for GetString.
                dr = new SqlCommand("select CAST(OwnerUCode AS NVARCHAR(5)) as CodeEtab,CompanyName AS Intitule,ISNULL(Address_Address1,'') as Rue1,ISNULL(Address_Address2,''),ISNULL(Address_ZipCode,'') as CodePostal,ISNULL(Address_City,'') as Commune,ISNULL(Contact_Phone,'') as Telephone1,Naf.Caption as Activite from TimelessSociety inner join Naf on Naf.id=TimelessSociety.AdministrativeInformations_NafApeCode", conn).ExecuteReader();
                while (dr.Read())
                {
                    code = dr.GetString(0);
                    libelle = dr.GetString(1);
                    rue1 = dr.GetString(2);
                    rue2 = dr.GetString(3);
                    codepost = dr.GetString(4);
                    commune = dr.GetString(5);
                    telephone = dr.GetString(6);
                    activite = dr.GetString(7);
                    if (code != "" && bdd != "")
                    {
                        dynamic ObjGen = new JObject();
                        ObjGen.namebase = bdd;
                        ObjGen.code = code;
                        ObjGen.name = libelle;
                        ObjGen.rue1 = rue1;
                        ObjGen.rue2 = rue2;
                        ObjGen.codepost = codepost;
                        ObjGen.commune = commune;
                        ObjGen.telephone = telephone;
                        ObjGen.activite = activite;
                        Listetab.Add(ObjGen);
                    }
                }
                conn.Close();
//---------------------------------------USER-----------------------------------------------------
                var email = "";
                var matricule = "";
                var numsalarie = "";
                var naturecontrat = "";
                var date_embauche = "";
                var nb_enfant = "";
                var iban = "";
                var libellecomtpe = "";
                var codedepartement = "";
                var codecategorie = "";
                var codeservice = "";
                var codeetab = "";
                var numsecu = "";
                var date_naissance = "";
                var situation_famille = "";
                var nom = "";
                var nomjeunefille = "";
                var prenom = "";
                rue1 = "";
                rue2 = "";
                codepost = "";
                commune = "";
                var civilite = "";
                var codequalite = "";
                var aprevenir = "";
                telephone = "";
                var codefonction = "";
                var infodatenaissance = "";
                var resteaprendre = "";
                var aquisencour = "";
                var acquisprecedent = "";
                // All user fields start empty. Each is overwritten per row from the reader, so the
                // values sent never mix two employees.
                conn = connexionserversql(servernameSql, nomabase, loginSql, pasworldSql, isForm);
                // Returns 31 text columns whose positions must match the GetString indexes below
                // one for one; adding or moving a column shifts every later index. Columns 6, 7,
                // 8, 16 and 24 are the literal "" and column 27 the literal "0", so iban,
                // libellecomtpe, codedepartement, nomjeunefille and aprevenir are always empty and
                // infodatenaissance is always "0". Dates use SQL Server style 23, that is
                // yyyy-mm-dd text.
                dr = new SqlCommand(@"select ISNULL(Contact_Email,''),FirstRegistrationNumber,CAST(OwnerUCode AS NVARCHAR(5)),TimelessEmployee.Description,convert(varchar, SeniorityDate, 23) ,CAST(ChildrenNumber AS NVARCHAR(5)),'','','',CategoryStatus,Service,CAST(UCodeSociety AS NVARCHAR(5)),Person.SSNumber,convert(varchar, BirthDate, 23),MaritalStatusSystem.Description,Contact_Name,'',Contact_FirstName,Address_Address1,ISNULL(Address_Address2,''),Address_ZipCode,Address_City,CivilityEmployeeSystem.Description,ISNULL(PcsEseCode,''),'',ISNULL(Contact_CellPhone,''),ISNULL(PcsEseCodeComplement,''),'0',ISNULL(CAST((select top 1  CAST(TotalCpGotN1-TotalCpTakenN1 AS NUMERIC(18,2))    from Paycheck where UCodeEmployee=TimelessEmployee.OwnerUCode order by sysCreatedDate desc) AS NVARCHAR(10)),''),ISNULL(CAST((select top 1 CAST(TotalCpGot-TotalCpTaken AS NUMERIC(18,2)) from Paycheck where UCodeEmployee=TimelessEmployee.OwnerUCode order by sysCreatedDate desc) AS NVARCHAR(10)),''),ISNULL(CAST((select top 1  CAST(TotalCpGotN1-TotalCpTakenN1 AS NUMERIC(18,2))    from Paycheck where UCodeEmployee=TimelessEmployee.OwnerUCode order by sysCreatedDate desc) AS NVARCHAR(10)),'') from TimelessEmployee  inner join Person on Person.Id=TimelessEmployee.IdPerson inner join MaritalStatusSystem on MaritalStatusSystem.Code=TimelessEmployee.MaritalStatus inner join CivilityEmployeeSystem On  CivilityEmployeeSystem.Code=TimelessEmployee.Civility", conn).ExecuteReader();
                // Columns 28 to 30 come from the employee's latest Paycheck by sysCreatedDate, as
                // got minus taken: 28 and 30 use the N1 totals, 29 the current totals, and each is
                // "" when there is no paycheck. Example: got 25 and taken 10.5 give "14.50". The
                // inner joins drop employees with no matching Person, marital status or civility
                // row.
                while (dr.Read())
                {
                    // Unwrapped columns such as FirstRegistrationNumber, the two dates,
                    // Contact_Name and Address_Address1 must be non-NULL here, since GetString
                    // throws on NULL.
                    email = dr.GetString(0);
                    matricule = dr.GetString(1);
                    numsalarie = dr.GetString(2);
                    naturecontrat = dr.GetString(3);
                    date_embauche = dr.GetString(4);
                    nb_enfant = dr.GetString(5);
                    iban = dr.GetString(6);
                    libellecomtpe = dr.GetString(7);
                    codedepartement = dr.GetString(8);
                    codecategorie = dr.GetString(9);
                    codeservice = dr.GetString(10);
                    codeetab = dr.GetString(11);
                    numsecu = dr.GetString(12);
                    date_naissance = dr.GetString(13);
                    situation_famille = dr.GetString(14);
                    nom = dr.GetString(15);
                    nomjeunefille = dr.GetString(16);
                    prenom = dr.GetString(17);
                    rue1 = dr.GetString(18);
                    rue2 = dr.GetString(19);
                    codepost = dr.GetString(20);
                    commune = dr.GetString(21);
                    civilite = dr.GetString(22);
                    codequalite = dr.GetString(23);
                    aprevenir = dr.GetString(24);
                    telephone = dr.GetString(25);
                    codefonction = dr.GetString(26);
                    infodatenaissance = dr.GetString(27);
                    resteaprendre = dr.GetString(28);
                    aquisencour = dr.GetString(29);
                    acquisprecedent = dr.GetString(30);
                    // An employee is sent only when its OwnerUCode text (numsalarie) is non-empty.
                    if (numsalarie != "" && bdd != "")
                    {
                        dynamic ObjUser = new JObject();
                        ObjUser.namebase = bdd;
                        ObjUser.email = email;
                        ObjUser.matricule = matricule;
                        ObjUser.numsalarie = numsalarie;
                        ObjUser.naturecontrat = naturecontrat;
                        ObjUser.date_embauche = date_embauche;
                        ObjUser.nb_enfant = nb_enfant;
                        ObjUser.iban = iban;
                        ObjUser.libellecomtpe = libellecomtpe;
                        ObjUser.codedepartement = codedepartement;
                        ObjUser.codecategorie = codecategorie;
                        ObjUser.codeservice = codeservice;
                        ObjUser.codeetab = codeetab;
                        ObjUser.numsecu = numsecu;
                        ObjUser.date_naissance = date_naissance;
                        ObjUser.situation_famille = situation_famille;
                        ObjUser.nom = nom;
                        ObjUser.nomjeunefille = nomjeunefille;
                        ObjUser.prenom = prenom;
                        ObjUser.rue1 = rue1;
                        ObjUser.rue2 = rue2;
                        ObjUser.codepost = codepost;
                        ObjUser.commune = commune;
                        ObjUser.civilite = civilite;
                        ObjUser.codequalite = codequalite;
                        ObjUser.aprevenir = aprevenir;
                        ObjUser.telephone = telephone;
                        ObjUser.codefonction = codefonction;
                        ObjUser.infodatenaissance = infodatenaissance;
                        ObjUser.resteaprendre = resteaprendre;
                        ObjUser.aquisencour = aquisencour;
                        ObjUser.acquisprecedent = acquisprecedent;
                        Listusers.Add(ObjUser);
                    }
                }
                conn.Close();
                //------------------     EVENNEMENT --------------------
                code = "";
                libelle = "";
                constsage = "";
                var accord = "";
                var raisondecision = "";
                conn = connexionserversql(servernameSql, nomabase, loginSql, pasworldSql, isForm);
                // Column 0 is the literal "", so constsage is always empty. OLCode is selected
                // twice to fill both namecour and motif. The reads below use indexes rather than
                // aliases, in the order 1, 2, 0, 3, 4.
                dr = new SqlCommand(@"select '',CAST(OwnerUCode AS NVARCHAR(5)) as CodeNE,Description AS Intitule,CAST(OLCode AS NVARCHAR(200)) as IntituleCourt,CAST(OLCode AS NVARCHAR(200)) as MotifArret from TimelessAbsences ", conn).ExecuteReader();
                while (dr.Read())
                {
                    code = dr.GetString(1);
                    libelle = dr.GetString(2);
                    constsage = dr.GetString(0);
                    accord = dr.GetString(3);
                    raisondecision = dr.GetString(4);
                    if (code != "" && bdd != "")
                    {
                        dynamic ObjAbs = new JObject();
                        ObjAbs.namebase = bdd;
                        ObjAbs.code = code;
                        ObjAbs.name = libelle;
                        // soustype is always sent as an empty string.
                        ObjAbs.soustype = "";
                        ObjAbs.namecour = accord;
                        ObjAbs.constsage = constsage;
                        ObjAbs.motif = raisondecision;
                        Listevennoement.Add(ObjAbs);
                    }
                }
                conn.Close();
                //------------------Fin EVENNEMENT --------------------
            }
            // Reached only if every database was read without an exception. From here each PUT
            // runs in its own try, so one failure adds a message and the next list is still sent.
            if (isForm)
                progressBarSynchro.Value = 40;
            try
            {
                // ------------------------   enovoi data  société -------------
                var jsonsoc = Newtonsoft.Json.JsonConvert.SerializeObject(ListSociete);
                // The list is serialized with Newtonsoft and passed as a string, so PutAsJsonAsync
                // encodes that text again as one JSON string value; the route receives a quoted
                // JSON document rather than a bare array. Status 200 advances the bar, 300 is
                // reported as an API key problem, and any other code as a plain failure.
                var testSoc = PostSocieteApi(client, jsonsoc).GetAwaiter().GetResult();
                if (testSoc == 200)
                {
                    if (isForm)
                        progressBarSynchro.Value = 50;
                }
                else if (testSoc == 300)
                    error += "Echec Synchro Societe key api";
                else
                    error += "Echec SYnchro Societe";


            }catch(Exception ex)
            {
                error += "Echec Synchro SYnchro Societe";
            }
            try
            {
                var jsongen = Newtonsoft.Json.JsonConvert.SerializeObject(Listgenericref);
                // Same status handling as the company PUT, on genericsynchro/, with all four
                // reference types in one body.
                var testGen = PostGenericRefApi(client, jsongen).GetAwaiter().GetResult();
                if (testGen == 200)
                {
                    if (isForm)
                        progressBarSynchro.Value = 60;
                }
                else if (testGen == 300)
                    error += "Echec Synchro Generic reference key api";
                else
                    error += "Echec Synchro Generic reference";
            }
            catch (Exception ex)
            {
                error += "Echec Synchro Generic reference";
            }
            try
            {
                var jsonetab = Newtonsoft.Json.JsonConvert.SerializeObject(Listetab);
                // Same status handling, on etabsynchro/.
                var testEtab = PostEtabApi(client, jsonetab).GetAwaiter().GetResult();
                if (testEtab == 200)
                {
                    if (isForm)
                        progressBarSynchro.Value = 70;
                }
                else if (testEtab == 300)
                    error += "Echec Synchro etablissement key api";
                else
                    error += "Echec Synchro etablissement";
            }
            catch (Exception ex)
            {
                error += "Echec Synchro etablissement";
            }
        
            try
            {
                var jsonusers = Newtonsoft.Json.JsonConvert.SerializeObject(Listusers);
                // usersynchro/ receives every employee of every listed database in one request
                // body, including the social security number and address fields read above.
                var testUsers = PostUserdApi(client, jsonusers).GetAwaiter().GetResult();
                if (testUsers == 200)
                {

                    if (isForm)
                        progressBarSynchro.Value = 90;
                }
                else if (testUsers == 300)
                    error += "Echec Synchro user key api";
                else
                    error += "Echec Synchro user ";
            }
            catch (Exception ex)
            {
                error += "Echec Synchro user ";
            }
            try
            {
                var jsonevennement = Newtonsoft.Json.JsonConvert.SerializeObject(Listevennoement);
                // Same status handling, on eventsynchro/.
                var testEvennement = PostEvennementdApi(client, jsonevennement).GetAwaiter().GetResult();
                if (testEvennement == 200)
                {
                    if (isForm)
                        progressBarSynchro.Value = 95;

                }
                else if (testEvennement == 300)
                    error += "Echec Synchro evennement key api";
                else
                    error += "Echec Synchro evennement ";

            }
            catch (Exception ex)
            {
                error += "Echec Synchro evennement ";
            }
            try
            {
                var jsoncompteur = Newtonsoft.Json.JsonConvert.SerializeObject(ListCompteurSynchro);
                // Same status handling, on compteursynchro/. A 200 here sets the bar to 100.
                var testCompteur = PostCompteurdApi(client, jsoncompteur).GetAwaiter().GetResult();
                if (testCompteur == 200)
                {
                    if (isForm)
                        progressBarSynchro.Value = 100;

                }
                else if (testCompteur == 300)
                    error += "Echec Synchro compteur key api";
                else
                    error += "Echec Synchro compteur ";

            }
            catch (Exception ex)
            {
                error += "Echec Synchro evennement ";
            }
            //------------------  Affichage Messse d'erreur edn cas de soucis  ----------------
            if (isForm && error != "")
            {
                // Messages are concatenated without separators, so several failures run together
                // in one box. When no message was collected, the success box is shown instead.
                System.Windows.Forms.MessageBox.Show(error);
            }
            if (isForm && error == "")
            {
                System.Windows.Forms.MessageBox.Show("Synchro fini et réussi.");
            }
        }
//---------------------       FCT API      ---------------------------------------

        static async Task<int> PostSocieteApi(HttpClient client, string listsociete)
        {
            // Returns the raw HTTP status as an int; network failures surface as exceptions that
            // the caller's try catches. ConfigureAwait(false) keeps the continuation off the UI
            // context, so callers that block with GetResult on the UI thread do not wait on that
            // thread for the continuation.
            HttpResponseMessage response = await client.PutAsJsonAsync("societesynchro/", listsociete).ConfigureAwait(false);
            return (int)response.StatusCode;
        }
        static async Task<int> PostGenericRefApi(HttpClient client, string listgeneric)
        {
            // PUTs to genericsynchro/ and returns the status code.
            HttpResponseMessage response = await client.PutAsJsonAsync("genericsynchro/", listgeneric).ConfigureAwait(false);
            return (int)response.StatusCode;
        }

        static async Task<int> PostEtabApi(HttpClient client, string listetab)
        {
            // PUTs to etabsynchro/ and returns the status code.
            HttpResponseMessage response = await client.PutAsJsonAsync("etabsynchro/", listetab).ConfigureAwait(false);
            return (int)response.StatusCode;
        }

        static async Task<int> PostHolydApi(HttpClient client, string listeholida)
        {

            // PUTs to holysynchro/ and returns the status code.
            HttpResponseMessage response = await client.PutAsJsonAsync("holysynchro/", listeholida).ConfigureAwait(false);
            return (int)response.StatusCode;
        }
        static async Task<int> PostUserdApi(HttpClient client, string listeuser)
        {
            // PUTs to usersynchro/ and returns the status code.
            HttpResponseMessage response = await client.PutAsJsonAsync("usersynchro/", listeuser).ConfigureAwait(false);
            return (int)response.StatusCode;
        }
        static async Task<int> PostEvennementdApi(HttpClient client, string listeevent)
        {
            // PUTs to eventsynchro/ and returns the status code.
            HttpResponseMessage response = await client.PutAsJsonAsync("eventsynchro/", listeevent).ConfigureAwait(false);
            return (int)response.StatusCode;
        }
        static async Task<string> GetCompteurApi(HttpClient client)
        {
            // Returns the body text whatever the status. GetAsync buffers the full body by
            // default, so the .Result on ReadAsStringAsync returns without waiting on the network
            // again.
            HttpResponseMessage response = await client.GetAsync("compteurliste/").ConfigureAwait(false);
            return response.Content.ReadAsStringAsync().Result;
        }
        static async Task<int> PostCompteurdApi(HttpClient client, string listecompteur)
        {
            // PUTs to compteursynchro/ and returns the status code.
            HttpResponseMessage response = await client.PutAsJsonAsync("compteursynchro/", listecompteur).ConfigureAwait(false);
            return (int)response.StatusCode;
        }
        //---------------------       FCT API TEST     ---------------------------------------
        static async Task<string> PostExport(HttpClient client, string listsociete)
        {
            // Sends the list of database names to exportabsenceebp/ and returns the body, which
            // GenerateExport parses as a JSON object. The status code is not checked, so an error
            // body is handed back as if it were data.
            HttpResponseMessage response = await client.PutAsJsonAsync("exportabsenceebp/", listsociete).ConfigureAwait(false);
            return response.Content.ReadAsStringAsync().Result;
        }
        static async Task<string> PostExportMaladie(HttpClient client, string listsociete)
        {
            // Same shape as PostExport, on exportmaladie/.
            HttpResponseMessage response = await client.PutAsJsonAsync("exportmaladie/", listsociete).ConfigureAwait(false);
            return response.Content.ReadAsStringAsync().Result;
        }
        /**
        *Methode pour envoyer a la GED
        **/
        // GED
        static async Task<string> PostEukles(HttpClient client)
        {
            // Despite the Post prefix this issues a GET. GetDataGed reads the GED URL, login,
            // password and path keys from the JSON it returns.
            HttpResponseMessage response = await client.GetAsync("geteukles/").ConfigureAwait(false);
            return response.Content.ReadAsStringAsync().Result;
        }
        static async Task<string> GetTokenEukles(HttpClient client, object dataUser)
        {
            // POSTs the anonymous login/pass object as JSON to api/usr/auth on the GED base
            // address and returns the body text, from which GetTokenGed takes data.authToken.
            HttpResponseMessage response = await client.PostAsJsonAsync("api/usr/auth", dataUser).ConfigureAwait(false);
            return response.Content.ReadAsStringAsync().Result;
        }
        static async Task<int> PostFileEukles(HttpClient client, HttpContent dataFile)
        {
            // Only the status code is returned; the body is read and dropped. SendEukles treats
            // 201 as success.
            HttpResponseMessage response = await client.PostAsync("api/document/", dataFile).ConfigureAwait(false);
            response.Content.ReadAsStringAsync().Result.ToString();
            return (int)response.StatusCode;
        }
        //---------------------------  Export data absence  -------------------------------
        public async Task GenerateExport(bool isForm)
        {
            // Reads the API, SQL, export-folder and database-list settings, asks the API once for
            // absences covering all listed databases, and writes one CSV file per key of the
            // response. Without a saved export folder it stops before any network call.
            var urlapi = "";
            var keyapi = "";
            string pathxmldataapi = "data/dataapi.xml";
            if (File.Exists(pathxmldataapi))
            {
                XmlReader xmlReader = XmlReader.Create(pathxmldataapi);
                while (xmlReader.Read())
                {
                    if (xmlReader.IsStartElement("urlapi"))
                    {
                        urlapi = xmlReader.ReadString();
                    }
                    if (xmlReader.IsStartElement("keyapi"))
                    {
                        keyapi = xmlReader.ReadString();
                    }
                }
                xmlReader.Close();
            }
            var pathsend = "";
            var nomabase = "";
            var servernameSql = "";
            var loginSql = "";
            var pasworldSql = "";
            string pathxmldata = "data/databdd.xml";
            if (File.Exists(pathxmldata))
            {
                XmlReader xmlReader = XmlReader.Create(pathxmldata);
                while (xmlReader.Read())
                {
                    if (xmlReader.IsStartElement("serverbdd"))
                    {
                        servernameSql = xmlReader.ReadString();
                    }
                    if (xmlReader.IsStartElement("loginbdd"))
                    {
                        loginSql = xmlReader.ReadString();
                    }
                    if (xmlReader.IsStartElement("passwordbdd"))
                    {
                        pasworldSql = xmlReader.ReadString();
                    }
                }
                xmlReader.Close();
            }
            string pathexport = "data/dataimport.xml";
            // pathimport names the folder where the CSV files are written.
            if (File.Exists(pathexport))
            {
                XmlReader xmlReader = XmlReader.Create(pathexport);
                while (xmlReader.Read())
                {
                    if (xmlReader.IsStartElement("pathimport"))
                    {
                        pathsend = xmlReader.ReadString();
                    }
                }
                xmlReader.Close();
            }

            string pathxmldatalist = "data/datalistbdd.xml";
            List<string> Listbase = new List<string>();
            if (File.Exists(pathxmldatalist))
            {
                XmlReader xmlReader = XmlReader.Create(pathxmldatalist);
                while (xmlReader.Read())
                {
                    if (xmlReader.IsStartElement("base"))
                    {
                        Listbase.Add(xmlReader.ReadString());
                    }
                }
                xmlReader.Close();
            }
            // An empty pathimport ends the export here, with a prompt only when isForm is true.
            if (pathsend == "")
            {
                if (isForm)
                    System.Windows.Forms.MessageBox.Show("Veuillez selectionner un repertoire et le sauvegarder.");
                return;
            }
            // Each database becomes an object holding only namebase, and the whole list is the
            // request. Example: bases A and B give [{"namebase":"A"},{"namebase":"B"}].
            List<JObject> Absences = new List<JObject>();
            foreach (var bdd in Listbase)
            {
                nomabase = bdd;
                dynamic Objcrit = new JObject();
                Objcrit.namebase = bdd;
                Absences.Add(Objcrit);
            }
            var client = new HttpClient();
            // new Uri throws on an empty URL here, before the try below, so the exception leaves
            // GenerateExport.
            client.BaseAddress = new Uri(urlapi);
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Add("key", keyapi);
            client.DefaultRequestHeaders.Accept.Add(
            new MediaTypeWithQualityHeaderValue("application/json"));
            string error = "";
            client.DefaultRequestHeaders.Accept.Add(
            new MediaTypeWithQualityHeaderValue("application/json"));
            var jsonsoc = Newtonsoft.Json.JsonConvert.SerializeObject(Absences);
            try
            {
                // Blocks for the export response. Any exception from the call, the parse or the
                // file writing is shown in full with ex.ToString() when isForm is true, and is
                // otherwise dropped.
                var test = PostExport(client, jsonsoc).GetAwaiter().GetResult();
                if (test != "" )
                {
                    // The root must be a JSON object. Each property name becomes a file name, and
                    // each value must itself be an object whose property values are arrays, one
                    // per CSV line. Example: {"B1":{"0":["Doe","Ann","12"]}} appends the header
                    // and then "Doe;Ann;12" to B1_EV.CSV.
                    var rootElement = JsonDocument.Parse(test).RootElement;
                    foreach (var element in rootElement.EnumerateObject())
                    {
                        string key = element.Name;
                       
                        var value = element.Value;
                        // The path ends with a backslash, so FileInfo treats the export folder
                        // itself as the directory, which is created if missing. File names are
                        // then appended to this same prefix.
                        var path = pathsend + "\\";
                        var file = new FileInfo(path);
                        if (!file.Directory.Exists)
                            Directory.CreateDirectory(file.DirectoryName);
                        // Opened in append mode, so a repeated export adds another header and its
                        // rows to an existing file instead of replacing it.
                        var sw3 = new StreamWriter(path + key + "_EV" + ".CSV", true, Encoding.UTF8);
                        sw3.WriteLine("Nom;Prénom;Matricule;UCode;Date;Validité;Type;PartieJour;Heures");
                        foreach (var elementeven in value.EnumerateObject())
                        {
                            var valueeven = elementeven.Value;
                            // Flattens one array as text rather than parsing it: brackets are
                            // trimmed, the text is split on every comma, and quotes and
                            // backslashes are stripped from each piece. A comma inside a value
                            // becomes an extra column: ["Doe, Jr","Ann"] becomes "Doe; Jr;Ann".
                            var arraysen = valueeven.ToString().TrimStart('[').TrimEnd(']').Split(',');
                            var tempfinal="";
                            for (var i=0; i< arraysen.Count(); i++)
                            {
                                string tempinc = arraysen[i];
                                tempinc = tempinc.Replace("\"", "");
                                tempinc = tempinc.Replace("\\", "");
                                tempfinal += tempinc;
                                // A separator follows every piece except the last, so n pieces
                                // give n-1 semicolons.
                                if (i < arraysen.Count() - 1) tempfinal += ";";
                            }
                            sw3.WriteLine(tempfinal);
                        }
                        // Each key's file is closed before the next key is written. An exception
                        // mid-file skips this Close and goes to the catch.
                        sw3.Close();
                    }
                }
                else
                    error += "Pas d'absence à importer";
            }
            catch (System.Exception ex)
            {
                if (isForm)
                    System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }
        //---------------Fin Export data absence--------
         public async Task TestEukles(bool isForm)
        {
            // Checks the GED setup: reads the GED folder and the database list, fetches the GED
            // settings and a token, then reports each missing database folder and each PDF waiting
            // in the existing ones. Apart from the missing-folder prompt, its own message boxes
            // appear regardless of isForm.
            string path ="";
            string pathxmldata = "data/dataged.xml";
            if (File.Exists(pathxmldata))
            {
                XmlReader xmlReader = XmlReader.Create(pathxmldata);
                while (xmlReader.Read())
                {
                    if (xmlReader.IsStartElement("pathged"))
                    {
                        path = xmlReader.ReadString();
                    }
                }
                xmlReader.Close();
            }
            string pathxmldatalist = "data/datalistbdd.xml";
            List<string> Listbase = new List<string>();
            if (File.Exists(pathxmldatalist))
            {
                XmlReader xmlReader = XmlReader.Create(pathxmldatalist);
                while (xmlReader.Read())
                {
                    if (xmlReader.IsStartElement("base"))
                    {
                        Listbase.Add(xmlReader.ReadString());
                    }
                }
                xmlReader.Close();
            }
            if (path == "")
            {
                if (isForm)
                    System.Windows.Forms.MessageBox.Show("Veuillez selectionner un repertoire et le sauvegarder.");
            }
            else
            {
                // GET DATA GED FROM API PELVARIX
                string[] dataGed= GetDataGed(isForm);
                // VERIFY DATA CONNEXION GED
                if (!string.IsNullOrEmpty(dataGed[1]))
                {
                    System.Windows.Forms.MessageBox.Show("Récupération des  info GED réussi.");
                }
                else
                    System.Windows.Forms.MessageBox.Show("Probleme de récuparation des données de connexion GED(Contactez vorte revendeur) ");
                // GetTokenGed clears the shared token first and sets it only from a parsed
                // response, so an empty token afterwards means no token was obtained.
                GetTokenGed(isForm, dataGed);
                if (FormPrincipal.sTokenGed=="")
                {
                    System.Windows.Forms.MessageBox.Show("Probleme de connexion  à la GED");
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Connexion GED réussi.");
                }
                // Pour chaque dossier verifier que les chemin éxite
                var veriFolderExiste = "";
                // Expected layout is <pathged>\<database name> for each listed database. Missing
                // folders are only reported, and the second loop skips them.
                foreach (var elts in Listbase)
                {
                    veriFolderExiste = path + "\\" + elts;
                    if (!Directory.Exists(veriFolderExiste))
                    {
                        System.Windows.Forms.MessageBox.Show("Le chemin n'a pas était créer : "+veriFolderExiste+"");
                    }
                }
                foreach (var elts in Listbase)
                {
                    veriFolderExiste = path + "\\" + elts;
                    if (Directory.Exists(veriFolderExiste))
                    {
                        // Only *.pdf files directly in the folder are listed; the archive
                        // subfolder that SendEukles creates is not searched.
                        foreach (string fileAttente in Directory.GetFiles(veriFolderExiste, "*.pdf"))
                        {
                            System.Windows.Forms.MessageBox.Show("Fichier en attente d'envoie : " + fileAttente + "");
                        }
                    }
                    
                }
            }
            System.Windows.Forms.MessageBox.Show("Test fini");
        }
        public async Task SendEukles(bool isForm)
        {
            // For each listed database whose folder exists under pathged, reads the main company
            // name from SQL, uploads every PDF in that folder under that company's GED path, and
            // on a 201 moves the file into an archive subfolder. Steps are appended to a log file
            // in the GED folder; only a few prompts show when isForm is true.
            var nomabase = "";
            var servernameSql = "";
            var loginSql = "";
            var pasworldSql = "";
            var Pathsend = "";
            string pathxmldata = "data/databdd.xml";
            if (File.Exists(pathxmldata))
            {
                XmlReader xmlReader = XmlReader.Create(pathxmldata);
                while (xmlReader.Read())
                {
                    if (xmlReader.IsStartElement("serverbdd"))
                    {
                        servernameSql = xmlReader.ReadString();
                    }
                    if (xmlReader.IsStartElement("loginbdd"))
                    {
                        loginSql = xmlReader.ReadString();
                    }
                    if (xmlReader.IsStartElement("passwordbdd"))
                    {
                        pasworldSql = xmlReader.ReadString();
                    }
                }
                xmlReader.Close();
            }
            string pathxmldata2 = "data/dataged.xml";
            if (File.Exists(pathxmldata2))
            {
                XmlReader xmlReader = XmlReader.Create(pathxmldata2);
                while (xmlReader.Read())
                {
                    if (xmlReader.IsStartElement("pathged"))
                    {
                        Pathsend = xmlReader.ReadString();
                    }
                }
                xmlReader.Close();
            }
            string pathxmldatalist = "data/datalistbdd.xml";
            List<string> Listbase = new List<string>();
            if (File.Exists(pathxmldatalist))
            {
                XmlReader xmlReader = XmlReader.Create(pathxmldatalist);
                while (xmlReader.Read())
                {
                    if (xmlReader.IsStartElement("base"))
                    {
                        Listbase.Add(xmlReader.ReadString());
                    }
                }
                xmlReader.Close();
            }
            // An empty GED folder only prompts here. The guarded block below then does nothing,
            // and the final "finished" message still appears.
            if (Pathsend == "")
            {
                if (isForm)
                    System.Windows.Forms.MessageBox.Show("Veuillez selectionner un repertoire et le sauvegarder.");
            }

            try
            {
                // GET DATA GED FROM API PELVARIX
                if (Pathsend != "")
                {
                    // The GED settings and token are fetched once per run and reused for every
                    // file in every database.
                    string[] dataGed = GetDataGed(isForm);
                    GetTokenGed(isForm, dataGed);
                    // Send data file in folder .
                    string veriFolderExiste = "";
                    // One log file per year and day of month (format yyyy-dd); File.AppendAllLines
                    // creates it if missing. If the GED folder does not exist, the first append
                    // throws DirectoryNotFoundException, an IOException, which the outer catch
                    // takes.
                    string pathlogautomatique = Pathsend + "\\logtimerh-" + System.DateTime.Now.ToString("yyyy-dd") + ".log";
                    if (isForm)
                        System.Windows.Forms.MessageBox.Show("Lancement de l'envoie des fichier sur la ged.");
                    string[] linestoappend = new string[] { System.DateTime.Now.ToString() + " : Lancement de l'envoie des fichier sur la ged " };
                    File.AppendAllLines(pathlogautomatique, linestoappend);
                    foreach (var elts in Listbase)
                    {
                        nomabase = elts;
                        veriFolderExiste = Pathsend + "\\" + elts;
                        // Databases without a folder are skipped silently here; TestEukles is what
                        // reports them.
                        if (Directory.Exists(veriFolderExiste))
                        {
                            // Only the company name (column 3) of the main=1 rows is used. With
                            // several rows the last one read wins; with none, raisonsocial stays
                            // "" and files go under "/Document d'entreprise//Fiche de paie/".
                            var conn = connexionserversql(servernameSql, nomabase, loginSql, pasworldSql, isForm);
                            SqlDataReader dr = new SqlCommand("select ISNULL(Address_Address1,'') as Rue1,ISNULL(Address_Address2,'') as Rue2,CompanyCivility AS FormeJuridique,CompanyName As RaisonSocial,ISNULL(Address_ZipCode,'') as CodePostal,ISNULL(Address_City,'') as  Commune,ISNULL(Contact_Phone,'') as Telephone1 from TimelessSociety where main=1", conn).ExecuteReader();
                            string raisonsocial = "";
                            while (dr.Read())
                            {
                                raisonsocial = dr.GetString(3);
                            }
                            if (isForm)
                                System.Windows.Forms.MessageBox.Show("Société : "+raisonsocial+"");
                            string[] linestoappend2 = new string[] { System.DateTime.Now.ToString() + " : Début du scan du répertoire " + veriFolderExiste };
                            File.AppendAllLines(pathlogautomatique, linestoappend2);
                            // Files are taken from the top level of the folder only, so files
                            // already moved into archive are not sent again.
                            foreach (string fileAttente in Directory.GetFiles(veriFolderExiste, "*.pdf"))
                            {
                                string[] linestoappend3 = new string[] { System.DateTime.Now.ToString() + " : Fichier trouvé  -  " + fileAttente + "" };
                                File.AppendAllLines(pathlogautomatique, linestoappend3);
                                string[] linestoappend4 = new string[] { System.DateTime.Now.ToString() + " : Préparation de l'envoie du fichier" };
                                File.AppendAllLines(pathlogautomatique, linestoappend4);
                                // 201 is the only status treated as success. For any other code
                                // the failure is logged and the file stays in place, so the next
                                // run picks it up again.
                                var retoursend= sendFileGed(isForm, dataGed, fileAttente, raisonsocial);
                                if (retoursend == 201)
                                {
                                    string[] lineret = new string[] { System.DateTime.Now.ToString() + " : Upload du fichier réussi sur la ged/Document d'entreprise/"+ raisonsocial + "/Fiche de paie/" };
                                    File.AppendAllLines(pathlogautomatique, lineret);

                                    string[] linestoappendarch = new string[] { System.DateTime.Now.ToString() + " : Préparation de l'archivache du fichier" };
                                    File.AppendAllLines(pathlogautomatique, linestoappendarch);
                                    string pathTest = veriFolderExiste + "\\archive\\"+ System.DateTime.Now.ToString("yyyy_dd")+"\\" + Path.GetFileName(fileAttente);
                                    string veriDossier = veriFolderExiste + "\\archive\\" + System.DateTime.Now.ToString("yyyy_dd") + "\\";
                                    if (!Directory.Exists(veriDossier))
                                    {
                                        Directory.CreateDirectory(veriDossier);
                                    }
                                    try
                                    {
                                        // File.Move throws IOException when a file of that name is
                                        // already in the archive folder or the source cannot be
                                        // moved. That is logged as a failed archive, and the
                                        // original stays where it was.
                                        File.Move(fileAttente, pathTest);
                                        string[] linestoappendarch2 = new string[] { System.DateTime.Now.ToString() + " : Archivache du fichier réussi "+pathTest };
                                        File.AppendAllLines(pathlogautomatique, linestoappendarch2);
                                    }
                                    catch (IOException e)
                                    {
                                        string[] linestoappendarch2 = new string[] { System.DateTime.Now.ToString() + " : Archivache du fichier échoué,possible soucis de droit." };
                                        File.AppendAllLines(pathlogautomatique, linestoappendarch2);
                                    }
                                }
                                else
                                {
                                    string[] lineretfail = new string[] { System.DateTime.Now.ToString() + " : Erreur de l'envoie du fichier code :"+ retoursend.ToString() + "" };
                                    File.AppendAllLines(pathlogautomatique, lineretfail);
                                }
                            }
                        }
                    }
                    
                }
            }
            catch (IOException e)
            {
                // Only IOException is caught here; other exception types leave the method.
                string[] linestoappend = new string[] { System.DateTime.Now.ToString() + " : Erreur GED "+ e.Message };

            }
            if (isForm)
                System.Windows.Forms.MessageBox.Show("Synchro GED fini.");
        }
       
        /// <summary>
        /// Builds a new client per file, using the GED URL from dataGed[0] and the shared token in
        /// an Auth-Token header. It posts a multipart form with a "path" field naming the company's
        /// GED folder and a "file" part holding the PDF under its original file name. Returns the
        /// HTTP status of that post.
        /// </summary>
        private int sendFileGed(bool isForm, string[] dataGed, string pathfile, string raisonsocial)
        {
            var client = new HttpClient();
            client.BaseAddress = new Uri(dataGed[0]);
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Add("Auth-Token", FormPrincipal.sTokenGed);
            client.DefaultRequestHeaders.Accept.Add(
            new MediaTypeWithQualityHeaderValue("application/json"));
                        
            MultipartFormDataContent form = new MultipartFormDataContent();
            // For company X the path field is "/Document d'entreprise/X/Fiche de paie/", with the
            // name inserted as is.
            form.Add(new StringContent("/Document d'entreprise/" + raisonsocial + "/Fiche de paie/"), "path");
            // The file is opened for reading and streamed as the part body, typed application/pdf.
            var fileContent = new StreamContent(System.IO.File.OpenRead(pathfile));
            fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/pdf");
            form.Add(fileContent, "file", System.IO.Path.GetFileName(pathfile));
            // Blocks until the upload completes.
            return PostFileEukles(client, form).GetAwaiter().GetResult();
        }
        // Connexion Token GED
        private void GetTokenGed(bool isForm, string[] dataGed)
        {
           
            // Cleared first so any failure below leaves an empty token, which is the value
            // TestEukles checks.
            FormPrincipal.sTokenGed = "";
            try
            {
                var client = new HttpClient();
                client.BaseAddress = new Uri(dataGed[0]);
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(
                new MediaTypeWithQualityHeaderValue("application/json"));
                // The login and password from dataGed[1] and dataGed[2] are sent as
                // {"login":...,"pass":...}.
                var dataA = new
                {
                    login = dataGed[1],
                    pass = dataGed[2],
                };
                string resultgetokan = GetTokenEukles(client, dataA).GetAwaiter().GetResult();
                if (resultgetokan != "")
                {
                    // Expects a response shaped like {"data":{"authToken":"..."}}. A body of
                    // another shape throws inside the try and ends in the generic access message.
                    dynamic dataobj = JObject.Parse(resultgetokan);
                    FormPrincipal.sTokenGed = dataobj.data.authToken;
                }
                else
                {
                   if (isForm)
                         System.Windows.Forms.MessageBox.Show("Soucis d'identification de la ged");
                }

            }
            catch
            {
                // The bare catch covers a null or invalid GED URL, network errors and JSON errors
                // alike.
                if (isForm)
                    System.Windows.Forms.MessageBox.Show("Un soucis sur l'accés à la ged.");
            }
        }
        /// <summary>
        /// Asks the main API, using the same URL and key settings as the sync, for the GED
        /// connection settings and returns them in a four-slot array: 0 URL, 1 login, 2 password, 3
        /// path. A slot whose key is absent stays null. On an empty body or an exception every slot
        /// is null, so callers receive nulls rather than an exception.
        /// </summary>
        private string[] GetDataGed(bool isForm)
        {
            string[] dataGed = new string[4];
            var urlapi = "";
            var keyapi = "";
            string pathxmldataapi = "data/dataapi.xml";
            if (File.Exists(pathxmldataapi))
            {
                XmlReader xmlReader = XmlReader.Create(pathxmldataapi);
                while (xmlReader.Read())
                {
                    if (xmlReader.IsStartElement("urlapi"))
                    {
                        urlapi = xmlReader.ReadString();
                    }
                    if (xmlReader.IsStartElement("keyapi"))
                    {
                        keyapi = xmlReader.ReadString();
                    }
                }
                xmlReader.Close();
            }
            
            var client = new HttpClient();
            // new Uri on an empty URL throws here, outside the try, and the exception reaches the
            // caller.
            client.BaseAddress = new Uri(urlapi);
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Add("key", keyapi);
            client.DefaultRequestHeaders.Accept.Add(
            new MediaTypeWithQualityHeaderValue("application/json"));
            string error = "";
            try
            {
                var test = PostEukles(client).GetAwaiter().GetResult();
                if (test != "")
                {
                    var jsonrootObject = JsonDocument.Parse(test);
                    JsonElement root = jsonrootObject.RootElement;
                    // Matches exact key names; unknown keys are ignored. If a key appears more
                    // than once, the last value wins.
                    foreach (JsonProperty itemGed in root.EnumerateObject())
                    {
                        if (itemGed.Name == "urleukles")
                            dataGed[0]= itemGed.Value.ToString();
                        if (itemGed.Name == "logineukles")
                            dataGed[1] = itemGed.Value.ToString();
                        if (itemGed.Name == "passwordeukles")
                            dataGed[2] = itemGed.Value.ToString();
                        if (itemGed.Name == "chemineukle")
                            dataGed[3] = itemGed.Value.ToString();
                    }
                    // Only the first three slots are required; a missing path in slot 3 raises no
                    // warning.
                    if (string.IsNullOrEmpty(dataGed[0]) || string.IsNullOrEmpty(dataGed[1]) || string.IsNullOrEmpty(dataGed[2]))
                    {
                        if (isForm)
                            System.Windows.Forms.MessageBox.Show("Les data de la ged sont vide");
                    }

                }
                else
                    error += "Erreur d'envoie GED PelvaRix";
            }
            catch (System.Exception ex)
            {
                if (isForm)
                    System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
            return dataGed;

        }
        /// <summary>
        /// Compares the running product version with the Version in the XML at the UpdateUrl app
        /// setting. When they differ, it downloads the zip from BaseUri into a fresh work folder,
        /// unpacks it, runs the installer and waits for it to exit. It is async void with no await,
        /// so it runs synchronously and callers get no task; failures are caught by the outer
        /// catch.
        /// </summary>
        public async void AutoMAJ(bool isForm)
        {
            try
            {
                string currentVersion = "";
                string uri = "";
                string elementName = "";
                string actualVersion = System.Windows.Forms.Application.ProductVersion;
                XmlTextReader reader = new XmlTextReader(System.Configuration.ConfigurationManager.AppSettings["UpdateUrl"]);
                // DTDs are ignored, so a DOCTYPE in the update file neither fails the read nor is
                // expanded.
                reader.DtdProcessing = DtdProcessing.Ignore;
                // Remembers the name of the last opened element and assigns each following text
                // node to it. With nested elements, text belongs to the innermost element opened
                // before it.
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            elementName = reader.Name;
                            break;
                        case XmlNodeType.Text:
                            if (elementName == "Version")
                                currentVersion = reader.Value;
                            if (elementName == "BaseUri")
                                uri = reader.Value;
                            break;
                    }
                }
                if (actualVersion == currentVersion)
                {
                    if (isForm)
                        System.Windows.Forms.MessageBox.Show("Votre logiciel est déja  à jour.");
                }
                else
                {
                    var exeName = @"work";
                    var exeFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    // exePath is relative ("work" plus the installer file name) and is joined to
                    // exeFolder further down, so the installer must sit at the root of the zip.
                    var exePath = Path.Combine(exeName, "Installation InterfacePelvaRix.msi");
                    // Any earlier work folder is removed first. If that fails, the message is
                    // shown and the run continues with the leftover files, which can make the
                    // extraction below throw.
                    if (Directory.Exists(exeFolder + "\\work"))
                    {
                        try
                        {
                            Directory.Delete(exeFolder + "\\work", true);
                        }
                        catch (IOException e)
                        {
                            if (isForm)
                                MessageBox.Show("Problème de suppression de répertoire : " + e.Message);
                        }

                    }
                    Directory.CreateDirectory(exeFolder + "\\work");
                    var newFile = exeFolder+ "\\work\\interfacetimerh."+ "zip";
                    using (var client = new WebClient())
                    {
                        // DownloadFile blocks until the whole file is written and throws
                        // WebException on failure, which the outer catch reports.
                        client.DownloadFile(uri,newFile);
                    }
                    if (File.Exists(newFile))
                    {
                        if (Regex.IsMatch(newFile, @"\.zip"))
                        {
                            try
                            {
                                using (ZipFile zipFile = ZipFile.Read(newFile))
                                {
                                    // ExtractExistingFileAction.Throw raises an exception if a
                                    // file being extracted already exists in work, so extraction
                                    // depends on the folder having been emptied above. The zip is
                                    // deleted only after a successful extraction.
                                    zipFile.ExtractAll(exeFolder + "\\work", ExtractExistingFileAction.Throw);
                                }
                                File.Delete(newFile);
                            }
                            catch (Exception e)
                            {
                                if (isForm)
                                    System.Windows.Forms.MessageBox.Show("Erreur durant le dezippage.");
                               
                            }
                        }
                    }else
                    {
                        if (isForm)
                            System.Windows.Forms.MessageBox.Show("Problème lors du téléchargement du fichier, vérifier l'accibilité  a internet.");
                    }
                    // The installer is started even if the download or extraction step failed.
                    // Process.Start then throws when the file is absent, and the outer catch shows
                    // the generic update error.
                    Process proc = new Process();
                    ProcessStartInfo procStartInfo = new ProcessStartInfo();
                    if (!isForm)
                    {
                        // /quiet is passed only in unattended runs, so interactive users see the
                        // installer's own interface.
                        procStartInfo.Arguments = "/quiet ";
                    }
                    procStartInfo.FileName = exeFolder+"\\" + exePath;
                    proc.StartInfo = procStartInfo;
                    proc.Start();
                    // Blocks the calling thread until the installer process ends.
                    proc.WaitForExit();
                }
            }
            catch
            {
                // The bare catch covers a missing UpdateUrl, an unreadable update XML, download
                // errors and installer start errors alike.
                if (isForm)
                    System.Windows.Forms.MessageBox.Show("Un soucis durant la mise à jour, contactez votre revendeur.");
            }
        }
    }
}
