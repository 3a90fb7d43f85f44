/*
 * Data for one attack, handed to IDamagable.Hit: the damage, the object dealing it, and animation,
 * sound, effect and hit-area settings.
 */
using UnityEngine;

[System.Serializable]
public class DamageObject
{
    public string animTrigger = string.Empty;
    public int damage;
    public float duration = 1f;
    public float comboResetTime = 0.5f;
    public string hitSFX = string.Empty;
    public bool knockDown;
    public bool slowMotionEffect;
    public bool DefenceOverride;
    public bool isGroundAttack;
    public bool stun;
    public bool electrocute;
    public float CollSize = 1f;
    public float collDistance = 1f;
    public float collHeight = 1f;
    public GameObject inflictor;

    /// <summary>
    /// Sets only damage and inflictor; every other field keeps its default, such as duration 1.
    /// </summary>
    public DamageObject(int damage, GameObject inflictor)
    {
        this.damage = damage;
        this.inflictor = inflictor;
    }
}
