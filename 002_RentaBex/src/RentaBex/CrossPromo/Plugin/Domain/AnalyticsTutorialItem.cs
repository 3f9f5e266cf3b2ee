/*
 * Records a tutorial step event. Step id, sequence number, status, time on step and the completion
 * flag are written into Headers through write-only setters.
 */
using System.Collections.Generic;

namespace RentaBex.CrossPromo.Plugin.Domain
{
    public class AnalyticsTutorialItem : AnalyticsItem
    {
        public AnalyticsTutorialItem(Dictionary<string, object> headers) : base(headers)
        {
	        MetricName = "TUTORIAL_STEP";
        }

        public string StepId
        {
            set {
                Headers["step_id"] = value;
            }
        }

        public float StepSequenceNumber
        {
            set {
                Headers["step_sequence_number"] = value;
            }
        }

        public string StepStatus
        {
            set {
                Headers["step_status"] = value;
            }
        }

        public float TimeOnStep
        {
            set {
                Headers["time_on_step"] = value;
            }
        }

        public bool IsTutoComplete
        {
            set {
                Headers["is_tuto_complete"] = value;
            }
        }


        /// <summary>
        /// Nested step outcome values. StepStatus itself is typed as a string.
        /// </summary>
        public enum TutorialStepStatus
        {
            completed,
            failed,
            quit
        }
    }
}
