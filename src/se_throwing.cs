/*
 * Declares a status effect type whose setup only runs the base StatusEffect setup.
 */
namespace soldavex.ValheimMods
{
    class SE_Throwing : StatusEffect
    {
        private SE_Throwing()
        {

        }

        public override void Setup(Character character)
        {
            base.Setup(character);
        }
    }
}
