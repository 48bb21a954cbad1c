/// <summary>
/// Numbers the particle effect names: NONE is 0, and each effect is an explicit offset from
/// PARTICLES_START (100), so the effects run from 101 to 120.
/// </summary>
public class ParticleConstants
{
    public enum ParticleNames
    {
        NONE = 0,
        /// <summary>
        /// A new effect needs an unused offset, because a repeated offset would make two names
        /// equal the same value.
        /// </summary>
        PARTICLES_START = 100,     //particles
        DROP_ITEM = PARTICLES_START + 1,
        DRAG_ITEM = PARTICLES_START + 2,
        COLLECT_ITEM = PARTICLES_START + 3,
        COLLECT_COIN_XP = PARTICLES_START + 4,
        INGREDIENT_ITEM = PARTICLES_START + 5,
        TREE_DROP = PARTICLES_START + 6,
        HUD_COIN_XP = PARTICLES_START + 7,
        BUILDING_DUST_1 = PARTICLES_START + 8,
        BUILDING_DUST_2 = PARTICLES_START + 9,
        BUILDING_DUST_3 = PARTICLES_START + 10,
        BUILDING_DUST_4 = PARTICLES_START + 11,
        PRODUCT_HOVER_FEEDBACK = PARTICLES_START + 12,
        BUILDING_UNWRAP_1 = PARTICLES_START + 13,
        BUILDING_UNWRAP_2 = PARTICLES_START + 14,
        BUILDING_UNWRAP_3 = PARTICLES_START + 15,
        BUILDING_PRODUCT_FEEDBACK = PARTICLES_START + 16,
        BUILDING_DUST_5 = PARTICLES_START + 17,

        CATERPILLAR_DUST_SMALL = PARTICLES_START + 18,
        CATERPILLIAR_DUST_DISAPPEAR = PARTICLES_START + 19,
        CATERPILLIAR_DUST_DEAD = PARTICLES_START + 20,
    }
}
