using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace Obsavio.DCAgent
{
    /// <summary>
    /// Interface/contract for WCF service commands. The DC uses these commands to communicate
    ///  with the DC Agent to get information about AD/Trinity Server.
    /// </summary>
    [ServiceContract]
	public interface ServiceCommand
	{
		/// <summary>
		/// Gets a list of all AD profiles configured on the DC Agent.
		/// </summary>
		[OperationContract]
		List<ADProfile> GetADProfiles();

		/// <summary>
		/// Gets the list of all APProfiles configured on the DC Agent.
		/// </summary>
		[OperationContract]
		List<APProfile> GetAPProfiles();


		/// <summary>
		/// Called when a setting has been changed.
		/// </summary>
		[OperationContract]
		void SettingsChanged();
	}
}
