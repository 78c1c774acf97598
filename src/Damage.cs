/*
 * Plain value holder for who dealt damage, of what type and how much.
 */
namespace Transfer
{
    public class Damage
    {
        public DamageSource source;
        public DamageType type;
        public int amount;

        public Damage(DamageSource source, DamageType type, int amount)
        {
            this.source = source;
            this.type = type;
            this.amount = amount;
        }
    }
}
