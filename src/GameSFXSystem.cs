/*
 * Plays a named particle effect at a local position and rotation. PlayFX maps the name to one of
 * five prefabs through _findParticle and spawns a copy through CFX_SpawnSystem; an unknown name
 * logs an error and plays nothing.
 */
using UnityEngine;

public class GameSFXSystem : MonoBehaviour {

    public ParticleSystem SFXPositionStart;
    public ParticleSystem SFXBallHit;
    public ParticleSystem SFXFallInWater;
    public ParticleSystem SFXFallInBlackHole;
    public ParticleSystem SFXWallBroken;

    public void OnDestroy() {
        SFXPositionStart = null;
        SFXBallHit = null;
        SFXFallInWater = null;
        SFXFallInBlackHole = null;
        SFXWallBroken = null;
    }

    public void PlayFX(string fxName, Vector3 localPosition, Vector3 rotation) {
        ParticleSystem particle = _findParticle(fxName);
        if (particle != null) {
            _addParticle(particle, localPosition, rotation);
        }
    }

    private void _addParticle(ParticleSystem particle, Vector3 position, Vector3 rotate) {
        GameObject clone = CFX_SpawnSystem.GetNextObject(particle.gameObject, false);
        // The copy is moved while inactive and only activated once it has its new position and
        // rotation.
        clone.SetActive(false);
        clone.transform.localPosition = position;
        // The rotation values are read as Euler angles.
        clone.transform.localRotation = Quaternion.Euler(rotate.x, rotate.y, rotate.z);
        clone.SetActive(true);
    }
    
    /// <summary>
    /// Returns null after logging for any name not in GameSFXConstants.
    /// </summary>
    private ParticleSystem _findParticle(string fxName) {
        switch(fxName) {
            case GameSFXConstants.POSITION_START:
                return SFXPositionStart;

            case GameSFXConstants.HIT:
                return SFXBallHit;

            case GameSFXConstants.FALL_IN_WATER:
                return SFXFallInWater;

            case GameSFXConstants.FALL_IN_BLACK_HOLE:
                return SFXFallInBlackHole;

            case GameSFXConstants.WALL_BROKEN:
                return SFXWallBroken;
        }
        Debug.LogError("[GameSFXSystem] Can't find the ParticleSystem " + fxName);
        return null;
    }
}
