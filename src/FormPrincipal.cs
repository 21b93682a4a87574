/*
 * Settings window that stores SQL Server credentials, an API URL and key, and two folder paths as
 * small XML files under data/, then reads them back into its controls. On load it creates data/ if
 * needed, shows the product version and calls LoadBaseSageSQL. That method reads databdd.xml,
 * dataapi.xml, dataimport.xml and datalistbdd.xml. When all three SQL values are non-empty, it
 * also queries the server for accessible user databases and lists them, checking names saved
 * earlier. Each save handler rebuilds one XML file from scratch under an <item> root.
 * Synchronisation, import, update checks and the two folder actions are handed to new WithoutFOrm
 * instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using System.Net.Http;
using System.Net.Http.Headers;

namespace PelvaRix
{
    public class FormPrincipal : Form
    {
        private IContainer components;
        private Panel panel1;
        private Button ConnexionTestButton;
        private Button SaveSQLConfigButton;
        private TextBox PasswordSQL;
        private TextBox LoginSQL;
        private TextBox ServeurSQL;
        private Label PasswordSQLLabel;
        private Label LoginSQLLabel;
        private Label ServerSQLLabel;
        private Panel panel2;
        private Label label1;
        private CheckedListBox ListeBaseSage;
        private Button SaveBaseSageButton;
        private Button SynchroManuel;
        private ProgressBar progressBarSynchro;
        private Label Labelurlapi;
        private Panel panel3;
        private TextBox UrlApiField;
        private Button buttonSaveURL;
        private Button buttonTestURL;
        private TextBox ApiKeyField;
        private Label label2;
        private Panel panel4;
        private Label label3;
        private Label label4;
        private Button savepath;
        private Label pathconnectimport;
        private Button parcourir;
        private Button startimport;
        private FolderBrowserDialog folderBrowserDialog1;
        private Label versionlabel;
        private Button checkmaj;
        private Panel panel5;
        private Button envoyer_ged;
        private Button sav_ged;
        private Label path_ged;
        private Button parcourir_ged;
        private Label label6;
        private Label label7;
        private FolderBrowserDialog folderBrowserDialog2;
        private Button test_ged;

        public static string sTokenGed = "";
        /// <summary>
        /// The progress bar stays hidden until a synchronisation or one of the folder actions shows
        /// it and resets it to 0.
        /// </summary>
        public FormPrincipal()
        {
            InitializeComponent();
            progressBarSynchro.Hide();
        }

        /// <summary>
        /// Every XML read and write uses paths relative to the current working directory under
        /// data/, so the folder is created here before any save can try to write into it.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            // Création du repertoire de data si n'éxiste pas 
            string path = "data/";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            string version = Application.ProductVersion;
            versionlabel.Text = "Version : " + version;
            LoadBaseSageSQL();
        }


        /// <summary>
        ///  Tester la connexion sql sauvegarder
        /// </summary>


        private void TestSQLConnexion_Click(object sender, EventArgs e)
        {

            // Connexion SQL
            SqlConnection SQLConnexion = ConnecteSQL(ServeurSQL.Text, LoginSQL.Text, PasswordSQL.Text, "master", "Test");
            // ConnecteSQL returns null after showing its failure message, so the connection is
            // closed only when opening succeeded.
            if (SQLConnexion != null)
            {
                // Fermer connexion SQl 
                CloseConnexionSQL(SQLConnexion);
            }
        }


        /// <summary>
        ///  Sauvegarder la connexion sql 
        /// </summary>
        private void SaveSQLConfiguration_Click(object sender, EventArgs e)
        {
            // The file is written before the reload because LoadBaseSageSQL reads the credentials
            // back from databdd.xml rather than from the text boxes.
            fnWriteXMLbdd(ServeurSQL.Text, LoginSQL.Text, PasswordSQL.Text);

            // Raffraichir les bases sql 
            LoadBaseSageSQL();

            MessageBox.Show("Configuration SQL sauvegardé");
        }


        /// <summary>
        ///  Load configuration sql sauvergarder 
        /// </summary>

        private void LoadBaseSageSQL()
        {
            //  Chargement des informations
            string serveurbdd = "";
            string loginbdd = "";
            string passwordbdd = "";
            string pathimport = "";
            string urlapi = "";
            string keyapi = "";
            string xmlfilepath = "data/databdd.xml";
            // A missing file leaves the matching values as empty strings. If a tag appears more
            // than once, the last occurrence wins, because each read overwrites the variable.
            if (File.Exists(xmlfilepath))
            {
                XmlReader reader = XmlReader.Create(xmlfilepath);
                while (reader.Read())
                {
                    if (reader.IsStartElement("serverbdd"))
                    { serveurbdd = reader.ReadString(); }
                    if (reader.IsStartElement("loginbdd"))
                    { loginbdd = reader.ReadString(); }
                    if (reader.IsStartElement("passwordbdd"))
                    { passwordbdd = reader.ReadString(); }

                }

                reader.Close();

            }


            // GET DATA XMLAPI 

            string xmldataapi = "data/dataapi.xml";
            if (File.Exists(xmldataapi))
            {
                XmlReader reader = XmlReader.Create(xmldataapi);
                while (reader.Read())
                {
                    if (reader.IsStartElement("urlapi"))
                    { urlapi = reader.ReadString(); }
                    if (reader.IsStartElement("keyapi"))
                    { keyapi = reader.ReadString(); }

                }

                reader.Close();

            }



            // GET DATA XMLIMPORT 

            string xmldataimport = "data/dataimport.xml";
            if (File.Exists(xmldataimport))
            {
                XmlReader reader = XmlReader.Create(xmldataimport);
                while (reader.Read())
                {
                    if (reader.IsStartElement("pathimport"))
                    { pathimport = reader.ReadString(); }


                }

                reader.Close();

            }


            // Recherche dans le fichier XML BASE si les bases sont déjà remplie 

            string xmlfilepathbdd = "data/datalistbdd.xml";
            // Holds the database names saved by fnWriteXMLlistbdd, used below to decide which
            // listed databases start checked.
            List<string> readlistbdd = new List<string>();
            if (File.Exists(xmlfilepathbdd))
            {
                XmlReader reader = XmlReader.Create(xmlfilepathbdd);
                while (reader.Read())
                {
                    if (reader.IsStartElement("base"))
                    {
                        readlistbdd.Add(reader.ReadString());
                    }


                }

                reader.Close();

            }


            // Positionné les chaine textbox 
            ServeurSQL.Text = serveurbdd;
            LoginSQL.Text = loginbdd;
            PasswordSQL.Text = passwordbdd;
            // API
            ApiKeyField.Text = keyapi;
            UrlApiField.Text = urlapi;
            pathconnectimport.Text = pathimport;
            // Clearing first keeps repeated calls, such as the one after saving SQL settings, from
            // adding each database twice.
            ListeBaseSage.Items.Clear();
            // Connexion serveur 
            if ((serveurbdd != "") && (loginbdd != "") && (passwordbdd != ""))
            {
                SqlConnection ConnextionSQLProduction = ConnecteSQL(serveurbdd, loginbdd, passwordbdd, "master", "Exec");
                if (ConnextionSQLProduction != null)
                {

                    // Recupéré toutes les databasases
                    SqlCommand cmdbdd = new SqlCommand("select  database_id,name,has_dbaccess(name) from sys.databases where    has_dbaccess(db_name(database_id)) = 1    and  name NOT IN ('master', 'tempdb', 'model', 'msdb')");
                    // The query returns user databases the login can access, leaving out master,
                    // tempdb, model and msdb. Column 1 is the database name.
                    cmdbdd.Connection = ConnextionSQLProduction;
                    SqlDataReader SqlReader = cmdbdd.ExecuteReader();

                    bool presencebdd = false;
                    while (SqlReader.Read())
                    {
                        // Reset for each row, then set when any saved name equals this one
                        // exactly. The comparison is case-sensitive, so a saved "Compta" does not
                        // check a returned "COMPTA".
                        presencebdd = false;
                        foreach (string item in readlistbdd)
                        {
                            if (item == SqlReader.GetString(1))
                            {
                                presencebdd = true;
                            }
                        }
                        // Adds the name with its checked state in a single call.
                        ListeBaseSage.Items.Add(SqlReader.GetString(1), presencebdd);

                    }
                    CloseConnexionSQL(ConnextionSQLProduction);
                }

            }

        }

        private void SaveBaseSage_Click(object sender, EventArgs e)
        {

            // With nothing checked, no file is written, so datalistbdd.xml keeps its previous
            // contents.
            if (ListeBaseSage.CheckedItems.Count != 0)
            {
                List<string> selectedlistbdd = new List<string>();
                for (int i = 0; i < ListeBaseSage.CheckedItems.Count; i++)
                {
                    // CheckedItems holds only the checked entries, in list order, so the saved
                    // file follows the server's row order.
                    selectedlistbdd.Add(ListeBaseSage.CheckedItems[i].ToString());
                }
                fnWriteXMLlistbdd(selectedlistbdd);

                MessageBox.Show("Sauvegarde effectuée.");
            }

        }

        /// <summary>
        ///  COnnexion SQL 
        /// </summary>

        private SqlConnection ConnecteSQL(string SQLServer, string LoginSQL, string PasswordSQL, string CatalogDataBase, string Mode)
        {
            // Connexion SQL
            SqlConnectionStringBuilder connexionBuilder = new SqlConnectionStringBuilder();
            // Builds a SQL-authentication connection string for the given catalog. Mode only
            // changes the messages: "Test" reports both success and failure, and any other value
            // reports failure only. The caller gets an open connection, which it must close, or
            // null. Only SqlException is caught; other exceptions reach the caller.
            connexionBuilder.DataSource = SQLServer;
            connexionBuilder.InitialCatalog = CatalogDataBase;
            connexionBuilder.UserID = LoginSQL;
            connexionBuilder.Password = PasswordSQL;
            SqlConnection SQLConnexion = new SqlConnection(connexionBuilder.ConnectionString);
            try
            {
                SQLConnexion.Open();
                if (Mode == "Test") { MessageBox.Show("Connextion Reussi"); }

            }
            catch (SqlException)
            {
                if (Mode == "Test") { MessageBox.Show("Connextion Echoué"); }
                else { MessageBox.Show("Erreur de connexion SQL vérifier les paramétres"); }
                // Disposing before returning null releases the failed connection, since the caller
                // never receives it.
                SQLConnexion.Dispose();
                SQLConnexion = null;
            }
            return SQLConnexion;
        }

        /// <summary>
        /// Fermer la connexion sql 
        /// </summary>
        /// <param name="cnn"></param>
        private void CloseConnexionSQL(SqlConnection cnn)
        {

            // Expects a non-null connection; callers check the result of ConnecteSQL before
            // calling this.
            cnn.Close();

        }

        private void SynchroManuel_Click(object sender, EventArgs e)
        {
            WithoutFOrm synchroManuel = new WithoutFOrm();
            // The bar is made visible and reset, then handed to synchroData, which receives it
            // together with true.
            progressBarSynchro.Show();
            progressBarSynchro.Value = 0;
            synchroManuel.synchroData(true, progressBarSynchro);

        }


        /// <summary>
        /// 
        /// 
        /// FNCTION API TEST SAUVEGARDE 
        /// </summary>
        private static async Task<int> GetTestApi(HttpClient client)
        {
            HttpResponseMessage response = await client.GetAsync("test/");
            // The numeric HTTP status, for example 200 for OK, is returned for TestApi to
            // interpret.
            return (int)response.StatusCode;

        }

        private async Task TestApi()
        {

            HttpClient client = new HttpClient();
            // The Uri constructor needs an absolute URL here; relative or empty text makes it
            // throw.
            client.BaseAddress = new Uri(UrlApiField.Text);

            // Add an Accept header for JSON format.
            client.DefaultRequestHeaders.Accept.Clear();
            // The API key travels as a custom "key" header on every request made through this
            // client.
            client.DefaultRequestHeaders.Add("key", ApiKeyField.Text);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            try
            {


                int response = await GetTestApi(client);

                // Status 200 counts as success and 300 triggers the key message. Any other status
                // triggers the URL message, and exceptions from the request land in the catch
                // below.
                if (response == 200)
                {
                    MessageBox.Show("Authentification réussi");
                }
                else if (response == 300)
                {
                    MessageBox.Show("Revérifier votre API KEy");
                }
                else
                {
                    MessageBox.Show("Revérifier votre URL ");
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Erreur d'URL ou d'identification " );


            }



        }


        private void TestURLApi_Click(object sender, EventArgs e)
        {
            
            // The returned task is not awaited, so the handler returns at once and the message box
            // appears whenever the request completes.
            TestApi();

        }


        private void SaveURLApi_Click(object sender, EventArgs e)
        {
            // Saves the current contents of both fields, including empty ones, replacing
            // dataapi.xml entirely.
            fnWriteXMLapi(UrlApiField.Text, ApiKeyField.Text);
            MessageBox.Show("Configuration API sauvegardé");
        }

        private void label3_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Wired to the savepath button. The label only gets text from the browse dialog or from
        /// LoadBaseSageSQL, so an empty label means no folder is chosen yet.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (pathconnectimport.Text == "")
            {
                MessageBox.Show("Chemin vide veuillez en selectionner un.");
                return;
            }

            fnWriteXMLimport(pathconnectimport.Text);
            MessageBox.Show("Configuration Sauvergadé");
        }

        private void label4_Click(object sender, EventArgs e)
        {

        }

        private void parcourir_Click(object sender, EventArgs e)
        {

            folderBrowserDialog1 = new FolderBrowserDialog();

            // Only an OK result changes the label; cancelling keeps the previously shown path.
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                pathconnectimport.Text = folderBrowserDialog1.SelectedPath;

            }
        }

        private void folderBrowserDialog1_HelpRequest(object sender, EventArgs e)
        {

        }

        private void startimport_Click(object sender, EventArgs e)
        {
            WithoutFOrm execute = new WithoutFOrm();
            // Creates a fresh WithoutFOrm for each click and calls GenerateExport with true.
            execute.GenerateExport(true);
        }


        // FNCEWRITE XML 

        private void fnWriteXMLbdd(string serveurbdd, string loginbdd, string passwordbdd)
        {
            // Produces <item><serverbdd/><loginbdd/><passwordbdd/></item>, the tag names
            // LoadBaseSageSQL looks for. InnerText escapes characters such as & and <, so any
            // value round-trips through the file.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<item></item>");

            //create a new <node> element
            XmlElement element1 = doc.CreateElement("serverbdd");
            element1.InnerText = serveurbdd;
            doc.DocumentElement.AppendChild(element1);


            //create a new <node> element
            XmlElement element2 = doc.CreateElement("loginbdd");
            element2.InnerText = loginbdd;
            doc.DocumentElement.AppendChild(element2);

            //create a new <node> element
            XmlElement element3 = doc.CreateElement("passwordbdd");
            element3.InnerText = passwordbdd;
            doc.DocumentElement.AppendChild(element3);




            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // XmlWriter.Create replaces any existing file. Close flushes the indented output to
            // disk.
            XmlWriter writer = XmlWriter.Create("data/databdd.xml", settings);
            doc.Save(writer);
            writer.Close();
        }


        private void fnWriteXMLapi(string urlapi,string keyapi)
        {
            // Same layout as fnWriteXMLbdd, with urlapi and keyapi children matching the tags read
            // back in LoadBaseSageSQL.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<item></item>");

            //create a new <node> element
            XmlElement element1 = doc.CreateElement("urlapi");
            element1.InnerText = urlapi;
            doc.DocumentElement.AppendChild(element1);


            //create a new <node> element
            XmlElement element2 = doc.CreateElement("keyapi");
            element2.InnerText = keyapi;
            doc.DocumentElement.AppendChild(element2);

 

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            XmlWriter writer = XmlWriter.Create("data/dataapi.xml", settings);
            doc.Save(writer);
            writer.Close();
        }


        private void fnWriteXMLimport(string pathimport)
        {
            // Writes a single pathimport element, the tag LoadBaseSageSQL reads to fill
            // pathconnectimport.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<item></item>");

            //create a new <node> element
            XmlElement element1 = doc.CreateElement("pathimport");
            element1.InnerText = pathimport;
            doc.DocumentElement.AppendChild(element1);


            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            XmlWriter writer = XmlWriter.Create("data/dataimport.xml", settings);
            doc.Save(writer);
            writer.Close();
        }

        private void fnWriteXMLged(string pathimport)
        {
            // Despite the parameter name, the value is stored under a pathged element in
            // dataged.xml.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<item></item>");

            //create a new <node> element
            XmlElement element1 = doc.CreateElement("pathged");
            element1.InnerText = pathimport;
            doc.DocumentElement.AppendChild(element1);


            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            XmlWriter writer = XmlWriter.Create("data/dataged.xml", settings);
            doc.Save(writer);
            writer.Close();
        }



        private void fnWriteXMLlistbdd(List<string>bddlist)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<item></item>");
            // Writes one <base> element per name, in list order. An empty list would produce a
            // bare <item/> root.
            foreach (string item in bddlist)
            {
                //create a new <node> element
                XmlElement element1 = doc.CreateElement("base");
                element1.InnerText = item;
                doc.DocumentElement.AppendChild(element1);
            }

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            XmlWriter writer = XmlWriter.Create("data/datalistbdd.xml", settings);
            doc.Save(writer);
            writer.Close();
        }

        private void label1_Click(object sender, EventArgs e)
        {

        }

        private void checkmaj_Click(object sender, EventArgs e)
        {
          WithoutFOrm checkenmaj = new WithoutFOrm();
            // Creates a fresh WithoutFOrm and calls AutoMAJ with true.
            checkenmaj.AutoMAJ(true);
        }

        private void label7_Click(object sender, EventArgs e)
        {

        }

        private void panel4_Paint(object sender, PaintEventArgs e)
        {

        }

        private void sav_ged_Click(object sender, EventArgs e)
        {

            // Same empty-path guard as button1_Click, applied to the path_ged label.
            if (path_ged.Text == "")
            {
                MessageBox.Show("Chemin vide veuillez en selectionner un.");
                return;
            }

            fnWriteXMLged(path_ged.Text);
            MessageBox.Show("Configuration Sauvergadé");
        }

        private void parcourir_ged_Click(object sender, EventArgs e)
        {
            // A new dialog is created on each click; only an OK result updates path_ged.
            folderBrowserDialog2 = new FolderBrowserDialog();

            if (folderBrowserDialog2.ShowDialog() == DialogResult.OK)
            {
                path_ged.Text = folderBrowserDialog2.SelectedPath;

            }
        }

        private void envoyer_ged_Click(object sender, EventArgs e)
        {
            WithoutFOrm envoyer = new WithoutFOrm();
            // The bar is shown and reset to 0 before SendEukles is called with true.
            progressBarSynchro.Show();
            progressBarSynchro.Value = 0;
            envoyer.SendEukles(true);
        }

        private void test_ged_Click(object sender, EventArgs e)
        {
            WithoutFOrm teste = new WithoutFOrm();
            // The bar is shown and reset to 0 before TestEukles is called with true.
            progressBarSynchro.Show();
            progressBarSynchro.Value = 0;
            teste.TestEukles(true);
        }

        protected override void Dispose(bool disposing)
        {
            // The component container is disposed only on an explicit Dispose, not from the
            // finalizer path where disposing is false.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every control, sets positions and sizes, and wires the Click, Paint, HelpRequest
        /// and Load handlers used above. SuspendLayout and ResumeLayout surround the setup so
        /// layout runs once at the end instead of after every property change. The form icon is
        /// loaded from the form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormPrincipal));
            panel1 = new Panel();
            PasswordSQLLabel = new Label();
            LoginSQLLabel = new Label();
            ServerSQLLabel = new Label();
            ConnexionTestButton = new Button();
            SaveSQLConfigButton = new Button();
            PasswordSQL = new TextBox();
            LoginSQL = new TextBox();
            ServeurSQL = new TextBox();
            panel2 = new Panel();
            SaveBaseSageButton = new Button();
            label1 = new Label();
            ListeBaseSage = new CheckedListBox();
            SynchroManuel = new Button();
            progressBarSynchro = new ProgressBar();
            Labelurlapi = new Label();
            panel3 = new Panel();
            ApiKeyField = new TextBox();
            label2 = new Label();
            buttonSaveURL = new Button();
            buttonTestURL = new Button();
            UrlApiField = new TextBox();
            panel4 = new Panel();
            startimport = new Button();
            savepath = new Button();
            pathconnectimport = new Label();
            parcourir = new Button();
            label4 = new Label();
            label3 = new Label();
            folderBrowserDialog1 = new FolderBrowserDialog();
            versionlabel = new Label();
            checkmaj = new Button();
            panel5 = new Panel();
            test_ged = new Button();
            envoyer_ged = new Button();
            sav_ged = new Button();
            path_ged = new Label();
            parcourir_ged = new Button();
            label6 = new Label();
            label7 = new Label();
            folderBrowserDialog2 = new FolderBrowserDialog();
            panel1.SuspendLayout();
            panel2.SuspendLayout();
            panel3.SuspendLayout();
            panel4.SuspendLayout();
            panel5.SuspendLayout();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.BorderStyle = BorderStyle.FixedSingle;
            panel1.Controls.Add(PasswordSQLLabel);
            panel1.Controls.Add(LoginSQLLabel);
            panel1.Controls.Add(ServerSQLLabel);
            panel1.Controls.Add(ConnexionTestButton);
            panel1.Controls.Add(SaveSQLConfigButton);
            panel1.Controls.Add(PasswordSQL);
            panel1.Controls.Add(LoginSQL);
            panel1.Controls.Add(ServeurSQL);
            panel1.Location = new Point(31, 77);
            panel1.Name = "panel1";
            panel1.Size = new Size(356, 210);
            panel1.TabIndex = 0;
            // 
            // PasswordSQLLabel
            // 
            PasswordSQLLabel.AutoSize = true;
            PasswordSQLLabel.Location = new Point(20, 102);
            PasswordSQLLabel.Name = "PasswordSQLLabel";
            PasswordSQLLabel.Size = new Size(71, 13);
            PasswordSQLLabel.TabIndex = 7;
            PasswordSQLLabel.Text = "Mot de passe";
            // 
            // LoginSQLLabel
            // 
            LoginSQLLabel.AutoSize = true;
            LoginSQLLabel.Location = new Point(17, 68);
            LoginSQLLabel.Name = "LoginSQLLabel";
            LoginSQLLabel.Size = new Size(33, 13);
            LoginSQLLabel.TabIndex = 6;
            LoginSQLLabel.Text = "Login";
            // 
            // ServerSQLLabel
            // 
            ServerSQLLabel.AutoSize = true;
            ServerSQLLabel.Location = new Point(14, 28);
            ServerSQLLabel.Name = "ServerSQLLabel";
            ServerSQLLabel.Size = new Size(68, 13);
            ServerSQLLabel.TabIndex = 5;
            ServerSQLLabel.Text = "Serveur SQL";
            // 
            // ConnexionTestButton
            // 
            ConnexionTestButton.Location = new Point(17, 167);
            ConnexionTestButton.Name = "ConnexionTestButton";
            ConnexionTestButton.Size = new Size(117, 23);
            ConnexionTestButton.TabIndex = 4;
            ConnexionTestButton.Text = "Tester la connexion";
            ConnexionTestButton.UseVisualStyleBackColor = true;
            ConnexionTestButton.Click += new EventHandler(TestSQLConnexion_Click);
            // 
            // SaveSQLConfigButton
            // 
            SaveSQLConfigButton.Location = new Point(232, 167);
            SaveSQLConfigButton.Name = "SaveSQLConfigButton";
            SaveSQLConfigButton.Size = new Size(85, 23);
            SaveSQLConfigButton.TabIndex = 3;
            SaveSQLConfigButton.Text = "Sauvegarder";
            SaveSQLConfigButton.UseVisualStyleBackColor = true;
            SaveSQLConfigButton.Click += new EventHandler(SaveSQLConfiguration_Click);
            // 
            // PasswordSQL
            // 
            PasswordSQL.Location = new Point(99, 102);
            PasswordSQL.Name = "PasswordSQL";
            PasswordSQL.Size = new Size(201, 20);
            PasswordSQL.TabIndex = 2;
            // 
            // LoginSQL
            // 
            LoginSQL.Location = new Point(99, 62);
            LoginSQL.Name = "LoginSQL";
            LoginSQL.Size = new Size(201, 20);
            LoginSQL.TabIndex = 1;
            // 
            // ServeurSQL
            // 
            ServeurSQL.Location = new Point(99, 22);
            ServeurSQL.Name = "ServeurSQL";
            ServeurSQL.Size = new Size(201, 20);
            ServeurSQL.TabIndex = 0;
            // 
            // panel2
            // 
            panel2.BorderStyle = BorderStyle.FixedSingle;
            panel2.Controls.Add(SaveBaseSageButton);
            panel2.Controls.Add(label1);
            panel2.Controls.Add(ListeBaseSage);
            panel2.Location = new Point(31, 319);
            panel2.Name = "panel2";
            panel2.Size = new Size(356, 211);
            panel2.TabIndex = 1;
            // 
            // SaveBaseSageButton
            // 
            SaveBaseSageButton.Location = new Point(99, 157);
            SaveBaseSageButton.Name = "SaveBaseSageButton";
            SaveBaseSageButton.Size = new Size(121, 23);
            SaveBaseSageButton.TabIndex = 2;
            SaveBaseSageButton.Text = "Sauvegarder ";
            SaveBaseSageButton.UseVisualStyleBackColor = true;
            SaveBaseSageButton.Click += new EventHandler(SaveBaseSage_Click);
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(116, 19);
            label1.MaximumSize = new Size(280, 0);
            label1.Name = "label1";
            label1.Size = new Size(104, 13);
            label1.TabIndex = 1;
            label1.Text = "Liste des bases ebp ";
            label1.Click += new EventHandler(label1_Click);
            // 
            // ListeBaseSage
            // 
            ListeBaseSage.FormattingEnabled = true;
            ListeBaseSage.Location = new Point(40, 50);
            ListeBaseSage.Name = "ListeBaseSage";
            ListeBaseSage.Size = new Size(277, 94);
            ListeBaseSage.TabIndex = 0;
            // 
            // SynchroManuel
            // 
            SynchroManuel.Location = new Point(512, 205);
            SynchroManuel.Name = "SynchroManuel";
            SynchroManuel.Size = new Size(194, 31);
            SynchroManuel.TabIndex = 2;
            SynchroManuel.Text = "Lancer une synchro";
            SynchroManuel.UseVisualStyleBackColor = true;
            SynchroManuel.Click += new EventHandler(SynchroManuel_Click);
            // 
            // progressBarSynchro
            // 
            progressBarSynchro.Location = new Point(462, 248);
            progressBarSynchro.Name = "progressBarSynchro";
            progressBarSynchro.Size = new Size(313, 23);
            progressBarSynchro.TabIndex = 3;
            // 
            // Labelurlapi
            // 
            Labelurlapi.AutoSize = true;
            Labelurlapi.Location = new Point(121, 6);
            Labelurlapi.Name = "Labelurlapi";
            Labelurlapi.Size = new Size(49, 13);
            Labelurlapi.TabIndex = 4;
            Labelurlapi.Text = "URL API";
            // 
            // panel3
            // 
            panel3.BorderStyle = BorderStyle.FixedSingle;
            panel3.Controls.Add(ApiKeyField);
            panel3.Controls.Add(label2);
            panel3.Controls.Add(buttonSaveURL);
            panel3.Controls.Add(buttonTestURL);
            panel3.Controls.Add(UrlApiField);
            panel3.Controls.Add(Labelurlapi);
            panel3.Location = new Point(459, 32);
            panel3.Name = "panel3";
            panel3.Size = new Size(316, 162);
            panel3.TabIndex = 5;
            // 
            // ApiKeyField
            // 
            ApiKeyField.Location = new Point(15, 74);
            ApiKeyField.Name = "ApiKeyField";
            ApiKeyField.Size = new Size(280, 20);
            ApiKeyField.TabIndex = 9;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(124, 49);
            label2.Name = "label2";
            label2.Size = new Size(48, 13);
            label2.TabIndex = 8;
            label2.Text = "API KEY";
            // 
            // buttonSaveURL
            // 
            buttonSaveURL.Location = new Point(220, 119);
            buttonSaveURL.Name = "buttonSaveURL";
            buttonSaveURL.Size = new Size(75, 23);
            buttonSaveURL.TabIndex = 7;
            buttonSaveURL.Text = "Sauvegarder";
            buttonSaveURL.UseVisualStyleBackColor = true;
            buttonSaveURL.Click += new EventHandler(SaveURLApi_Click);
            // 
            // buttonTestURL
            // 
            buttonTestURL.Location = new Point(15, 119);
            buttonTestURL.Name = "buttonTestURL";
            buttonTestURL.Size = new Size(75, 23);
            buttonTestURL.TabIndex = 6;
            buttonTestURL.Text = "Tester";
            buttonTestURL.UseVisualStyleBackColor = true;
            buttonTestURL.Click += new EventHandler(TestURLApi_Click);
            // 
            // UrlApiField
            // 
            UrlApiField.Location = new Point(15, 22);
            UrlApiField.Name = "UrlApiField";
            UrlApiField.Size = new Size(280, 20);
            UrlApiField.TabIndex = 5;
            // 
            // panel4
            // 
            panel4.BorderStyle = BorderStyle.FixedSingle;
            panel4.Controls.Add(startimport);
            panel4.Controls.Add(savepath);
            panel4.Controls.Add(pathconnectimport);
            panel4.Controls.Add(parcourir);
            panel4.Controls.Add(label4);
            panel4.Controls.Add(label3);
            panel4.Location = new Point(459, 289);
            panel4.Name = "panel4";
            panel4.Size = new Size(316, 128);
            panel4.TabIndex = 6;
            panel4.Paint += new PaintEventHandler(panel4_Paint);
            // 
            // startimport
            // 
            startimport.Location = new Point(162, 92);
            startimport.Name = "startimport";
            startimport.Size = new Size(111, 24);
            startimport.TabIndex = 5;
            startimport.Text = "Lancer import ";
            startimport.UseVisualStyleBackColor = true;
            startimport.Click += new EventHandler(startimport_Click);
            // 
            // savepath
            // 
            savepath.ForeColor = SystemColors.ControlText;
            savepath.Location = new Point(15, 92);
            savepath.Name = "savepath";
            savepath.Size = new Size(110, 24);
            savepath.TabIndex = 4;
            savepath.Text = "Sauvegarder";
            savepath.UseVisualStyleBackColor = true;
            savepath.Click += new EventHandler(button1_Click);
            // 
            // pathconnectimport
            // 
            pathconnectimport.AutoSize = true;
            pathconnectimport.Location = new Point(107, 62);
            pathconnectimport.Name = "pathconnectimport";
            pathconnectimport.Size = new Size(0, 13);
            pathconnectimport.TabIndex = 3;
            // 
            // parcourir
            // 
            parcourir.Location = new Point(15, 55);
            parcourir.Name = "parcourir";
            parcourir.Size = new Size(75, 23);
            parcourir.TabIndex = 2;
            parcourir.Text = "Parcourir";
            parcourir.UseVisualStyleBackColor = true;
            parcourir.Click += new EventHandler(parcourir_Click);
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(23, 30);
            label4.Name = "label4";
            label4.Size = new Size(260, 13);
            label4.TabIndex = 1;
            label4.Text = "Spécifier le repertoire du fichier evennement a importé";
            label4.Click += new EventHandler(label4_Click);
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(108, 6);
            label3.Name = "label3";
            label3.Size = new Size(60, 13);
            label3.TabIndex = 0;
            label3.Text = "Import EBP";
            label3.Click += new EventHandler(label3_Click);
            // 
            // folderBrowserDialog1
            // 
            folderBrowserDialog1.HelpRequest += new EventHandler(folderBrowserDialog1_HelpRequest);
            // 
            // versionlabel
            // 
            versionlabel.AutoSize = true;
            versionlabel.Location = new Point(459, 13);
            versionlabel.Name = "versionlabel";
            versionlabel.Size = new Size(84, 13);
            versionlabel.TabIndex = 7;
            versionlabel.Text = "Version : 0.0.0.0";
            // 
            // checkmaj
            // 
            checkmaj.Location = new Point(31, 22);
            checkmaj.Name = "checkmaj";
            checkmaj.Size = new Size(356, 23);
            checkmaj.TabIndex = 8;
            checkmaj.Text = "Vérifier mise à jour";
            checkmaj.UseVisualStyleBackColor = true;
            checkmaj.Click += new EventHandler(checkmaj_Click);
            // 
            // panel5
            // 
            panel5.BorderStyle = BorderStyle.FixedSingle;
            panel5.Controls.Add(test_ged);
            panel5.Controls.Add(envoyer_ged);
            panel5.Controls.Add(sav_ged);
            panel5.Controls.Add(path_ged);
            panel5.Controls.Add(parcourir_ged);
            panel5.Controls.Add(label6);
            panel5.Controls.Add(label7);
            panel5.ForeColor = SystemColors.ControlText;
            panel5.Location = new Point(462, 436);
            panel5.Name = "panel5";
            panel5.Size = new Size(316, 128);
            panel5.TabIndex = 9;
            // 
            // test_ged
            // 
            test_ged.ImageAlign = ContentAlignment.TopCenter;
            test_ged.Location = new Point(131, 92);
            test_ged.Name = "test_ged";
            test_ged.Size = new Size(83, 21);
            test_ged.TabIndex = 6;
            test_ged.Text = "Tester";
            test_ged.UseVisualStyleBackColor = true;
            test_ged.Click += new EventHandler(test_ged_Click);
            // 
            // envoyer_ged
            // 
            envoyer_ged.Location = new Point(217, 92);
            envoyer_ged.Name = "envoyer_ged";
            envoyer_ged.Size = new Size(83, 21);
            envoyer_ged.TabIndex = 5;
            envoyer_ged.Text = "Envoyer";
            envoyer_ged.UseVisualStyleBackColor = true;
            envoyer_ged.Click += new EventHandler(envoyer_ged_Click);
            // 
            // sav_ged
            // 
            sav_ged.ForeColor = SystemColors.ControlText;
            sav_ged.Location = new Point(15, 89);
            sav_ged.Name = "sav_ged";
            sav_ged.Size = new Size(110, 24);
            sav_ged.TabIndex = 4;
            sav_ged.Text = "Sauvegarder";
            sav_ged.UseVisualStyleBackColor = true;
            sav_ged.Click += new EventHandler(sav_ged_Click);
            // 
            // path_ged
            // 
            path_ged.AutoSize = true;
            path_ged.Location = new Point(105, 66);
            path_ged.Name = "path_ged";
            path_ged.Size = new Size(0, 13);
            path_ged.TabIndex = 3;
            // 
            // parcourir_ged
            // 
            parcourir_ged.Location = new Point(15, 60);
            parcourir_ged.Name = "parcourir_ged";
            parcourir_ged.Size = new Size(75, 23);
            parcourir_ged.TabIndex = 2;
            parcourir_ged.Text = "Parcourir";
            parcourir_ged.UseVisualStyleBackColor = true;
            parcourir_ged.Click += new EventHandler(parcourir_ged_Click);
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new Point(37, 33);
            label6.Name = "label6";
            label6.Size = new Size(207, 13);
            label6.TabIndex = 1;
            label6.Text = "Spécifier le repertoire du/des fiche de paie";
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new Point(143, 12);
            label7.Name = "label7";
            label7.Size = new Size(30, 13);
            label7.TabIndex = 0;
            label7.Text = "GED";
            label7.Click += new EventHandler(label7_Click);
            // 
            // FormPrincipal
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(843, 624);
            Controls.Add(panel5);
            Controls.Add(checkmaj);
            Controls.Add(versionlabel);
            Controls.Add(panel4);
            Controls.Add(panel3);
            Controls.Add(progressBarSynchro);
            Controls.Add(SynchroManuel);
            Controls.Add(panel2);
            Controls.Add(panel1);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "FormPrincipal";
            Text = "Interface PelvaRix";
            Load += new EventHandler(Form1_Load);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            panel3.ResumeLayout(false);
            panel3.PerformLayout();
            panel4.ResumeLayout(false);
            panel4.PerformLayout();
            panel5.ResumeLayout(false);
            panel5.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }

   
}
