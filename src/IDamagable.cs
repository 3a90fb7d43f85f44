/// <summary>
/// Implemented by what can take a hit; PlayerCombat and EnemyAI take a DamageObject.
/// </summary>
public interface IDamagable<T>
{
    void Hit(T damage);
}
