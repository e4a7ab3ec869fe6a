namespace Zennelix {
    using System;
    using System.Collections.Generic;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ContractPage : Xamarin.Forms.ContentPage {
        
        public ContractPage(Zennelix.Models.AUS_Users user, System.Collections.Generic.List<System.Tuple<int, string>> mccToSign) {
            this.BindingContext = new Zennelix.ViewModels.ContractViewModel(user, mccToSign);
            InitializeComponent();
            this.loadContract(user, mccToSign);
        }
        
        public async void loadContract(Zennelix.Models.AUS_Users user, System.Collections.Generic.List<System.Tuple<int, string>> mccToSign) {
            var htmlSource = new HtmlWebViewSource();
            var html = "";
            if (user.AUS_Role == "Customer" && user.AUS_Contract == false) {
                html = await API.Instance.DownloadContractHtml(user.AUS_Id, DataFile.Instance.settings.Language);
            }
            else {
                html = await API.Instance.DownaloadContractRentToSignHtml(mccToSign[0].Item1);
            }
            html = html.Replace("<span name=\"dataNowContract\"></span>", DateTime.UtcNow.ToString("dd/MM/yyyy"));
            htmlSource.Html = html;
            
            Browser.Source = htmlSource;
        }
    }
}
