using DG.DeInspektor.Attributes;
using DG.Debugging;
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace FootballDrama
{
    public class EmulatorManagerWithTester : EmulatorManager
    {
        [DeHeader("Tester specific", "FFFFFFFF", "9F9F9FFF", FontStyle.Bold, 11)]
        public RectTransform DebugPanel;
        public RectTransform ConfigButtonPanel;
        public UnityEngine.UI.Button ConfigButtonPrefab;
        public TextMeshProUGUI SuccessButtonText;
        public TextMeshProUGUI KeepButtonText;

        #region dito_singleton
        /// <summary>
        /// Set by the first instance to wake; any later instance is destroyed in Awake.
        /// </summary>
        public static EmulatorManagerWithTester I;
        void Awake()
        {
            if (I == null ) 
            {
                I = this;
                Setup();
            } 
            else 
            {
                Debug.Log("EmulatorManagerWithTester duplicated instance");
                GameObject.Destroy(gameObject);
            }
        }
        #endregion

        void Start()
        {
            OpenCloseDebug();   
        }

        public void OpenCloseDebug() 
        {
            if (!DebugPanel.gameObject.activeSelf) 
            {
                UnityEngine.UI.Button configButton;

                // Removes the buttons from a previous opening so reopening does not duplicate
                // them.
                foreach (Transform child in ConfigButtonPanel.transform) {
                    Destroy(child.gameObject);
                }

                string configsPath = Application.dataPath + "/Resources/Emulator/DirectorConfigs/";
                // The file list is refreshed only when the folder exists; otherwise aFilePaths
                // keeps its previous value.
                if (Directory.Exists(configsPath)) aFilePaths = Directory.GetFiles(configsPath);

                foreach (ActionConfigAsset config in AllConfigs) {
                    configButton = Instantiate(ConfigButtonPrefab, ConfigButtonPanel);
                    configButton.name = config.Name;

                    string label = config.Name;
                    // Underscores become spaces for display only, e.g. "Fast_Break" shows as "Fast
                    // Break"; the button name and the Resources path keep the raw name.
                    label = label.Replace("_", " ");

                    configButton.GetComponentInChildren<TextMeshProUGUI>().text = label;

                    // The lambda captures this copy, so each button restores its own config.
                    ActionConfigAsset buttonConfig = config;
                    configButton.onClick.AddListener(() => {
                            StopAllActionAndReset();  
                            // All actions are stopped and reset first, then the config is reloaded
                            // from Resources by name instead of reusing the listed instance.
                            RestoreConfig(Resources.Load("Emulator/DirectorConfigs/" + buttonConfig.Name) as ActionConfigAsset); });
                }

                SuccessButtonText.text = "GOAL " + ActionSuccessful.ToString();
                KeepButtonText.text = "DKP " + DefenceKeepsPossession.ToString();

                DebugPanel.gameObject.SetActive(true);
            }
            else
            {
                DebugPanel.gameObject.SetActive(false);
            }
        }

        public void SetSuccess() {
            // Flips the flag and rewrites its label in the same form OpenCloseDebug uses, e.g.
            // "GOAL True".
            ActionSuccessful = !ActionSuccessful;
            SuccessButtonText.text = "GOAL " + ActionSuccessful.ToString();
        }


        public void SetPossession() {
            DefenceKeepsPossession = !DefenceKeepsPossession;
            KeepButtonText.text = "DKP " + DefenceKeepsPossession.ToString();
        }

        public override void OnEmulatorCompleted(EmulatorResult result)
        {
            Delogger.Log (this, "OnEmulatorCompleted "+ result);
        }

        public override void OnBallInNet(EmulatorResult result)
        {
            Delogger.Log("OnBallInNet", result);
        }


    }


}
