/*
 * Runs a stand-alone test match between two fixed clubs. Start binds each club's Pressure, Focus
 * and Surprise meters to the scene's labels and images. Update then advances one minute every 0.4
 * seconds until minute 90. Each minute recomputes the config for both clubs and gives a dominance
 * point to whichever club has the higher sum of the three current levels.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace FootballDrama
{
    public class TheMatchFlowTester : MonoBehaviour
    {
        public TheMatchConfig MatchConfig;
        /// <summary>
        /// Starts at the value set in the inspector. Update stops adding once it exceeds 89, so
        /// from 0 the last minute played is 90.
        /// </summary>
        public int Minute;
        public int DominanceCalc;
        public int DominanceBarc;
        public TextMeshProUGUI Button;
        public TextMeshProUGUI PressureFeedbackCalc;
        public Image PressureLevelCalc;
        public TextMeshProUGUI FocusFeedbackCalc;
        public Image FocusLevelCalc;
        public TextMeshProUGUI SurpriseFeedbackCalc;
        public Image SurpriseLevelCalc;
        public TextMeshProUGUI PressureFeedbackOpponent;
        public Image PressureLevelOpponent;
        public TextMeshProUGUI FocusFeedbackOpponent;
        public Image FocusLevelOpponent;
        public TextMeshProUGUI SurpriseFeedbackOpponent;
        public Image SurpriseLevelOpponent;

        // Start is called before the first frame update
        void Start()
        {
            ClubInstanceConfig calchester = FVManager.I().InstancesConfig.Get(ClubInstance.ClubName.Calchester_Assembled);
            calchester.Pressure.Setup("Pressure", PressureFeedbackCalc, PressureLevelCalc);
            calchester.Focus.Setup("Focus", FocusFeedbackCalc, FocusLevelCalc);
            calchester.Surprise.Setup("Surprise", SurpriseFeedbackCalc, SurpriseLevelCalc);
            ClubInstanceConfig barcina = FVManager.I().InstancesConfig.Get(ClubInstance.ClubName.Barcina_Carthaginiensis);
            barcina.Pressure.Setup("Pressure", PressureFeedbackOpponent, PressureLevelOpponent);
            barcina.Focus.Setup("Focus", FocusFeedbackOpponent, FocusLevelOpponent);
            barcina.Surprise.Setup("Surprise", SurpriseFeedbackOpponent, SurpriseLevelOpponent);
        }

        /// <summary>
        /// Starts at 0, so the first minute passes once Time.time is above 0.4 seconds.
        /// </summary>
        float lastMinutePassed;

        // Update is called once per frame
        void Update()
        {
            if (Minute > 89) { return; }
            if (Time.time - lastMinutePassed > 0.4f)
            {
                PassMinute();
                lastMinutePassed = Time.time;
            }
        }

        public void PassMinute()
        {
            Minute++;
            // The label is written before this minute's recompute, so it shows the dominance
            // counts from the minutes before.
            Button.text = "M."+Minute+" Possession C:"+DominanceCalc+" B:"+DominanceBarc;
            MatchConfig.RecomputeAllAtNewMinute(1f, ClubInstance.ClubName.Calchester_Assembled, ClubInstance.ClubName.Barcina_Carthaginiensis);
            ClubInstanceConfig calchester = FVManager.I().InstancesConfig.Get(ClubInstance.ClubName.Calchester_Assembled);
            ClubInstanceConfig barcina = FVManager.I().InstancesConfig.Get(ClubInstance.ClubName.Barcina_Carthaginiensis);
            float calcPower = calchester.Pressure.CurrentLevelPerc + calchester.Focus.CurrentLevelPerc + calchester.Surprise.CurrentLevelPerc;
            float barcPower = barcina.Pressure.CurrentLevelPerc + barcina.Focus.CurrentLevelPerc + barcina.Surprise.CurrentLevelPerc;
            // Sums that are approximately equal give no point to either side. Otherwise only the
            // higher sum scores.
            if (!Mathf.Approximately(calcPower, barcPower)) 
            {
                if (calcPower > barcPower) { DominanceCalc++; }
                else { DominanceBarc++; }
            }
        }

        /// P' = (Sin((p*180-90) in rad) + 1) / 2
        public static float SineMe (float prop)
        {
            // Eases a 0–1 proportion along a sine S-curve. 0 gives 0, 0.25 gives about 0.146, 0.5
            // gives 0.5 and 1 gives 1, so values change slowly near the ends and fastest in the
            // middle.
            return ( Mathf.Sin( (prop*180f - 90f) * Mathf.Deg2Rad)  +1f) /2f;
        }

    }
}
