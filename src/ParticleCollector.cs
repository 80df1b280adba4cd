using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

// Interfaces Unity Particle Systems and Trigggers to allow collection of particles (e.g. coins burst)
public class ParticleCollector : MonoBehaviour {
    [Inject] private UIState uiState;

    [SerializeField] private ParticleSystem ps;
    [SerializeField] private SlerpManager slerp;
    [SerializeField] private ToolkitClip audioClip;

    private ParticleSystem.Particle[] m_particles;

    List<ParticleSystem.Particle> enter = new List<ParticleSystem.Particle>();

	void Start () {
        // Sized to the system's maximum so GetParticles can return every live particle.
        m_particles = new ParticleSystem.Particle[ps.main.maxParticles];
        bindAutoCollectParticles();
	}

    void OnParticleTrigger() {
        // Returns only particles that entered the trigger this frame.
        int numEnter = ps.GetTriggerParticles(ParticleSystemTriggerEventType.Enter, enter);

        for (int i = 0; i < numEnter; i++) {
            ParticleSystem.Particle p = enter[i];
            // A negative remaining lifetime makes Unity remove the particle once it is written
            // back.
            p.remainingLifetime = -1;
            enter[i] = p;
            slerp.SlerpFromHud(p.position);
            uiState.ParticleEvent.OnNext(ParticleEventType.COLLECT);

            audioClip.Play();
        }

        // Without writing the list back, the lifetime change is lost and the particles stay.
        ps.SetTriggerParticles(ParticleSystemTriggerEventType.Enter, enter);
    }

    private void bindAutoCollectParticles() {
        // Polls every half second and is disposed with this component.
        Observable.Interval(TimeSpan.FromSeconds(.5)).Subscribe(_ => {
            autoCollectParticles();
        }).AddTo(this);
    }

    // when coins expire or burst into fill-bar, we auto-collect to avoid scenario where all slots are full & we can't see the reward / don't have to spend >5s watching slots spin
    private void autoCollectParticles() {
        int count = ps.GetParticles(m_particles);

        bool coinsAutoCollected = false;
        for (int i = 0; i < count; i++) {
            ParticleSystem.Particle p = m_particles[i];
            // Takes particles with under one second left, such as 0.4 s but not 1.2 s; the > -1
            // check skips ones already marked.
            if (p.remainingLifetime > -1 && p.remainingLifetime < 1) {
                p.remainingLifetime = -1;
                m_particles[i] = p;
                slerp.SlerpFromHud(p.position);
                coinsAutoCollected = true;
            }
        }

        // Raises one AUTOCOLLECT event per pass, however many coins were taken.
        if (coinsAutoCollected)
            uiState.ParticleEvent.OnNext(ParticleEventType.AUTOCOLLECT);

        // Writes back exactly the particles that were read.
        ps.SetParticles(m_particles, count);
    }
}
