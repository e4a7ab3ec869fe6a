/*
 * Declares the asynchronous calls an implementation supplies, each returning a Task: two yield
 * lists of model records keyed by a machine serial number, four yield a bool.
 */
using Zennelix.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zennelix
{
    public interface IAPI
    {
        Task<List<RIM_Registrazione_Intervento_Manutenzione>> GetMachineMainteinance(long numeroSerieZennelix);
        Task<List<RGA_Allarmi>> GetMachineAlarms(int numeroSerieMs, string culture);
        Task<bool> PutUsers(AUS_Users user);
        Task<bool> PutUsersContract(AUS_Users user, bool contract, string culture);
        Task<bool> DownloadContractPdf(int userid, string culture);
        Task<bool> ChangePwd(string oldPwd, string newPwd);

    }
}
