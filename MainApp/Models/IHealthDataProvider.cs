using System.Threading.Tasks;

namespace MainApp.Models
{
    /// <summary>
    /// The health information that the Health tab shows.
    /// </summary>
    public interface IHealthDataProvider
    {
        HealthModel GetHealthData();

        bool GetConnectionStatus();

        Task<HealthModel> UpdatePostureInformationFromDSProxy();

        Task<HealthModel> GetPostureInformationFromDSProxyAsync();
    }
}
