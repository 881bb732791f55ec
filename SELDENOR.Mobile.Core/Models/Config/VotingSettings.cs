/*
 * Voting settings: a SAS token host, an event hub host and an integer OperationBehaviour.
 */
namespace SELDENOR.Mobile.Core.Models.Config
{
    public class VotingSettings
    {
        public string SASTokenHost { get; set; }

        public string EventHubHost { get; set; }

        public int OperationBehaviour { get; set; }
    }
}
