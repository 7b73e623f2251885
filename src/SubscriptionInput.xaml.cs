/*
 * Checks a username and password locally, trades them with a remote service for a subscription ID,
 * then stores the credentials and ID through the local device service at MainWindow.baseURL. Each
 * failure opens its own modal dialog: invalid credentials for bad input or no ID, an internal
 * error when storing fails; success closes this window and shows a completion dialog.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DeviceAPP
{
    /// <summary>
    /// Interaction logic for SubscriptionInput.xaml
    /// </summary>
    public partial class SubscriptionInput : Window
    {

        /// <summary>
        /// Both addresses are used only by the GetSubscriptionID call in Button_Click.
        /// </summary>
        readonly string Tokenurl = "https://imageapi.vendor.example/Token";
        readonly string SubscriptionURL = "https://imageapi.vendor.example/api/v1_0/subscription/status";
        
        public SubscriptionInput()
        {
            InitializeComponent();
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            string ValidEmail ="@vendor.example" ;

            // Validate input
            if (!UsernameBox.Text.Contains(ValidEmail) || String.IsNullOrWhiteSpace(UsernameBox.Text) || String.IsNullOrEmpty(PasswordBox.Password))
            {
                InvalidCredMessage Invalid = new();
                Invalid.ShowDialog();

                PasswordBox.Clear();
                UsernameBox.Clear();
                
            }
            else
            {
                
                var QueryResult = await LocalAPIServices.GetSubscriptionID(Tokenurl, SubscriptionURL, 
                    new Post{Email = UsernameBox.Text,Password = PasswordBox.Password});

                

                // A null result counts as rejected credentials, but unlike the local check the
                // boxes keep their text.
                if(QueryResult == null)
                {
                    InvalidCredMessage Invalid = new();
                    Invalid.ShowDialog();

                }
                else
                {

                    var sucessset = await LocalAPIServices.SetIMSData(MainWindow.baseURL, new IMSSubscriptionData { username = UsernameBox.Text, password = PasswordBox.Password, subscription_id = QueryResult });
                    if (sucessset) {
                                               

                        this.Close();
                        SubscriptionComplete Subscribed = new();
                        Subscribed.ShowDialog();

                    }
                    else
                    {
                        RegInternalError Error = new();
                        Error.ShowDialog();
                    }
                }

            }
        }
    }
}
