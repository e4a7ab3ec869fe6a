/*
 * Implements IAPI with fixed results and does no network or storage work, so every call completes
 * at once. ChangePwd, DownloadContractPdf, PutUsers and PutUsersContract always report success
 * with true. GetMachineAlarms and GetMachineMainteinance return null rather than an empty list,
 * whatever serial number or culture is passed.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using System.Net.Http;
using System.Web;
using System.Net.Mime;

using Plugin.Connectivity;

namespace Zennelix
{
    public class APIMock : IAPI
    {

        public async Task<bool> ChangePwd(string oldPwd, string newPwd)
        {
            return true;
        }

        public async Task<bool> DownloadContractPdf(int userid, string culture)
        {
            return true;
        }

        public async Task<List<Models.RGA_Allarmi>> GetMachineAlarms(int numeroSerieMs, string culture)
        {
            return null;
        }

        public async Task<List<Models.RIM_Registrazione_Intervento_Manutenzione>> GetMachineMainteinance(long numeroSerieZennelix)
        {
            return null;
        }

        public async Task<bool> PutUsers(Models.AUS_Users user)
        {
            return true;
        }

        public async Task<bool> PutUsersContract(Models.AUS_Users user, bool contract, string culture)
        {
            return true;
        }
    }

}
