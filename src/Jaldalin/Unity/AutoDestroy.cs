/*
 * Removes its GameObject once its ParticleSystem stops being alive or, when duration is positive,
 * once Sequencer's clock reaches the start time plus duration times 1000 (1.5 adds 1500). With
 * neither set, the object stays.
 */
using UnityEngine;
using Jaldalin.Gfx;

namespace Jaldalin.Unity {

public class AutoDestroy : MonoBehaviour {

    public float duration;
    
    private ParticleSystem ps;
    private long destroyTime;


    void Start() {
        ps = GetComponent<ParticleSystem>();
        if (duration > 0) {
            destroyTime = Sequencer.getCurrentTime() + (long)(duration*1000);
        }
    }


    void Update() {
        if ((ps != null && !ps.IsAlive()) || (destroyTime > 0 && Sequencer.getCurrentTime() >= destroyTime)) {
            Destroy(gameObject);
        }
    }

} //AutoDestroy
} //Jaldalin.Unity
