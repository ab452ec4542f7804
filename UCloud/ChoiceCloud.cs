/*
 * Links cloud storage accounts to one client. On load it asks gestor which clouds the client
 * already has, then disables each matching button and shows its label. Clicking a provider button
 * gets a token from that provider's client and saves it through gestor under idClient and a
 * provider key. OneDrive finishes through its LoginComplete event, and the form stays disabled
 * until that event's handler runs.
 */
using sqlLite;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using dbdll;
using JalbeNix.Common;
using AzureBlobStorage;

namespace jalbeNix
{
  public partial class ChoiceCloud : jalbeNix.TemplateForm
  {
    public ChoiceCloud()
    {
      this.InitializeComponent();
    }
    gestorDB gestor = new gestorDB();
    /// <summary>
    /// Set this before the form loads, because ChoiceCloud_Load and every saveToken call read it.
    /// </summary>
    public int idClient
    {
      get => this.clientId;
      set => this.clientId = value;
    }
    AzureBlobClient azureClient = new AzureBlobClient("");

    private void btnDropBox_Click(object sender, EventArgs e)
    {
      dbclass dropBoxClient = new dbclass();
      dropBoxClient.GetAccessToken();

      gestor.saveToken(dropBoxClient.AccessToken, this.idClient, "DropBox");
      this.btnDropBox.Enabled = false;
      this.lblDropBox.Visible = true;
    }

    private void ChoiceCloud_Load(object sender, EventArgs e)
    {
      foreach (var cloud in this.gestor.getClouds(this.idClient))
      {
        this.setButtonsEnable(cloud);
      }
    }

    /// <summary>
    /// The keys match the provider strings passed to saveToken, plus "S3", which no handler here
    /// saves. Any other key is ignored.
    /// </summary>
    private void setButtonsEnable(KeyValuePair<string, string> cloud)
    {
      switch (cloud.Key)
      {
        case "DropBox":
          this.btnDropBox.Enabled = false;
          this.lblDropBox.Visible = true;
          return;
        case "GoogleDrive":
          this.btnGoogleDrive.Enabled = false;
          this.lblGoogleDrive.Visible = true;
          return;
        case "S3":
          this.btnAmazon.Enabled = false;
          this.lblAmazon.Visible = true;
          return;
        case "Azure":
          this.btnAzure.Enabled = false;
          this.lblAzure.Visible = true;
          return;
        case "OneDrive":
          this.btnOneDrive.Enabled = false;
          this.lblOneDrive.Visible = true;
          return;
        default:
          break;
      }
    }

    private void btnAmazon_Click(object sender, EventArgs e)
    {
      MessageBox.Show("This is only available in the Professional Version");
    }
    /// <summary>
    /// Subscribed in btnOneDrive_Click, so sender is that OneDrive client. An empty token saves
    /// nothing and leaves the button enabled. The finally block also runs after the catch returns,
    /// so the form is always re-enabled and the handler is detached from this client.
    /// </summary>
    private void OneDriveLoginComplete(object sender, EventArgs e)
    {
      var credential = sender as OneDriveStorage.OneDriveStClient;
      string token;
      try
      {
        token = credential.Token;
        if (!string.IsNullOrEmpty(token))
        {
          this.gestor.saveToken(token, this.idClient, "OneDrive");
          this.btnOneDrive.Enabled = false;
          this.lblOneDrive.Visible = true;
        }
      }
      catch(Exception ex)
      {
        log.Instance.Warning("Unable to get OneDrive Token", ex.StackTrace);
        return;
      }
      finally
      {
        Enabled = true;
        credential.LoginComplete -= OneDriveLoginComplete;
      }
    }

    private void btnAzure_Click(object sender, EventArgs e)
    {
      // The form is passed in, and the token is read only after this call returns.
      azureClient.GetAccessToken(this);
      gestor.saveToken(azureClient.getToken(), this.idClient, "Azure");
      this.btnAzure.Enabled = false;
      this.lblAzure.Visible = true;
    }

    private void btnGoogleDrive_Click(object sender, EventArgs e)
    {
      GoogleDriveStorage.GoogleDriveClient googleDriveClient = new GoogleDriveStorage.GoogleDriveClient();
      gestor.saveToken(googleDriveClient.getToken(), this.idClient, "GoogleDrive");
      this.btnGoogleDrive.Enabled = false;
      this.lblGoogleDrive.Visible = true;
    }

    private void btnOneDrive_Click(object sender, EventArgs e)
    {
      OneDriveStorage.OneDriveStClient oneDriveClient = new OneDriveStorage.OneDriveStClient();
      oneDriveClient.getToken();
      // The result arrives through LoginComplete, and disabling the form blocks other clicks until
      // OneDriveLoginComplete re-enables it.
      oneDriveClient.LoginComplete += OneDriveLoginComplete;
      this.Enabled = false;
    }

    private void button2_Click(object sender, EventArgs e)
    {
      this.Close();
    }

    private int clientId;

    private void lblGoogleDrive_Click(object sender, EventArgs e)
    {

    }

    private void lblDropBox_Click(object sender, EventArgs e)
    {

    }
  }
}
