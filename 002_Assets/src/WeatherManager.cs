/*
 * Singleton that turns on the pitch's weather visuals for one weather state at a time. Awake and
 * each CreateWeather call first turn every effect off, so effects never pile up across calls.
 * CreateWeather then enables the set for the given state. Rain and storm share the rain particles,
 * ripples and cover; they differ in the particle cap and in the storm's looping bold cover. Any
 * state without a case leaves everything off.
 */
using UnityEngine;
using DG.DeInspektor.Attributes;
using DG.Tweening;
using DG.DeExtensions;

namespace FootballDrama {

    public class WeatherManager : MonoBehaviour {

        [DeEmptyAlert]
        [SerializeField] ParticleSystem SnowParticles = null;
        [DeEmptyAlert]
        [SerializeField] SpriteRenderer SnowCover = null;

        [DeEmptyAlert]
        [SerializeField] Animator FogEffect = null;
         
        [DeEmptyAlert]
        [SerializeField] ParticleSystem RainParticles = null;
        [DeEmptyAlert]
        [SerializeField] Animator RainRipples = null; 
        [DeEmptyAlert]
        [SerializeField] SpriteRenderer RainCover = null;
        [DeEmptyAlert]
        [SerializeField] SpriteRenderer RainCoverBold = null;


        public static WeatherManager I;
        void Awake() {
            if (I == null) {
                I = this; 
                this.TurnOffAllSpecialWeather(); 
            } else {
                Debug.Log("WeatherManager DUPLICATED!");
                Destroy(this.gameObject);
            }
        }

        public void CreateWeather(TheMatchRunningState.Weather currentWeather) {
            this.TurnOffAllSpecialWeather();
            switch (currentWeather) {
                case TheMatchRunningState.Weather.FOGGY: {
                        this.FogEffect.gameObject.SetActive(true);
                        break;
                    }
                case TheMatchRunningState.Weather.RAINY: {
                        var rain = this.RainParticles;
                        var rainMain = rain.main;
                        // The main module is a struct, but setting a property on this copy still
                        // applies to the particle system.
                        rainMain.maxParticles = 200;
                        rain.gameObject.SetActive(true);
                        this.RainRipples.gameObject.SetActive(true);
                        this.RainCover.gameObject.SetActive(true);
                        break;
                    }
                case TheMatchRunningState.Weather.STORM: {
                        var rain = this.RainParticles;
                        var rainMain = rain.main;
                        // Storm raises the cap on the same particle system from 200 to 1500.
                        rainMain.maxParticles = 1500;
                        rain.gameObject.SetActive(true);
                        this.RainRipples.gameObject.SetActive(true);
                        this.RainCover.gameObject.SetActive(true);
                        // Starts invisible, fades to full over 5 seconds, then back, without end.
                        // The loop stops only at the kill in TurnOffAllSpecialWeather.
                        this.RainCoverBold.SetAlpha(0);
                        this.RainCoverBold.gameObject.SetActive(true);
                        this.RainCoverBold.DOFade(1, 5).SetLoops(-1, LoopType.Yoyo);
                        break;
                    }
                case TheMatchRunningState.Weather.SNOWING: {
                        this.SnowParticles.gameObject.SetActive(true);
                        this.SnowCover.gameObject.SetActive(true);
                        break;
                    }
            }
        }

        void TurnOffAllSpecialWeather() {
            this.SnowParticles.gameObject.SetActive(false);
            this.SnowCover.gameObject.SetActive(false);
            this.FogEffect.gameObject.SetActive(false);
            this.RainParticles.gameObject.SetActive(false);
            this.RainRipples.gameObject.SetActive(false);
            this.RainCover.gameObject.SetActive(false);
            this.RainCoverBold.gameObject.SetActive(false);
            // Kills tweens that target this renderer, so the storm's endless yoyo does not keep
            // running after a weather change.
            DOTween.Kill(this.RainCoverBold);
        }

    }

}
