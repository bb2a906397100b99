/*
 * Sets one of four snow levels by switching the DisableSnowControl components and three groups of
 * particle systems. Level 0 turns everything off. Levels 1, 2 and 3 each play only the light, mid
 * or heavy group. The controllers are switched on only for levels 2 and 3. Start sets level 0, so
 * snow stays off until ChangeSnowLevel is called, as TundraSnowTrigger does.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;

public class TundraSnow : MonoBehaviour
{
    public enum SnowLevel {
        snow0,
        snow1,
        snow2,
        snow3
    }

    public DisableSnowControl[] snowControllers;

    public ParticleSystem[] lightSnow;
    public ParticleSystem[] midSnow;
    public ParticleSystem[] heavySnow;

    private void Start()
    {
        ChangeSnowLevel(SnowLevel.snow0);
    }

    public void ChangeSnowLevel(SnowLevel newLevel) {
        switch(newLevel) {
            // An enum value outside the four levels changes nothing.
            default: {
                return;
            }
            case SnowLevel.snow0: {
                SnowZero();
                return;
            }
            case SnowLevel.snow1: {
                SnowOne();
                return;
            }
            case SnowLevel.snow2: {
                SnowTwo();
                return;
            }
            case SnowLevel.snow3: {
                SnowThree();
                return;
            }
        }
    }

    /// <summary>
    /// Passes the same on or off value to every assigned controller.
    /// </summary>
    private void ToggleSnowControllers(bool isActive) {
        foreach (var controller in snowControllers) {
            controller.ToggleSnow(isActive);
        }
    }

    /// <summary>
    /// Each object is activated before Play and stopped before it is deactivated, so a system is
    /// only played while its object is active.
    /// </summary>
    private void ToggleSnowParticles(ParticleSystem[] snowParticles, bool isActive) {
        if (isActive) {
            foreach (var particles in snowParticles) {
                particles.gameObject.SetActive(true);
                particles.Play();
            }
        } else {
            foreach (var particles in snowParticles) {
                particles.Stop();
                particles.gameObject.SetActive(false);
            }
        }
    }

    private void SnowZero() {
        ToggleSnowControllers(false);
        ToggleSnowParticles(lightSnow, false);
        ToggleSnowParticles(midSnow, false);
        ToggleSnowParticles(heavySnow, false);
    }

    private void SnowOne() {
        ToggleSnowControllers(false);
        ToggleSnowParticles(lightSnow, true);
        ToggleSnowParticles(midSnow, false);
        ToggleSnowParticles(heavySnow, false);
    }

    private void SnowTwo() {
        ToggleSnowControllers(true);
        ToggleSnowParticles(lightSnow, false);
        ToggleSnowParticles(midSnow, true);
        ToggleSnowParticles(heavySnow, false);
    }

    private void SnowThree() {
        ToggleSnowControllers(true);
        ToggleSnowParticles(lightSnow, false);
        ToggleSnowParticles(midSnow, false);
        ToggleSnowParticles(heavySnow, true);
    }
}
