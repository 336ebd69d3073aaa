/*
 * Player actions the core game can allow, from None through card selection and attacks to ending a
 * turn or fast-forwarding.
 */
namespace CthulhuRealmsCore
{
    public enum AllowedAction 
    {
        None,
        Play,
        ActivateAbility,
        Zoom,
        Acquire,
        SelectCard_Discard,
        SelectCard_Abjure,
        SelectCard_AcquireAbjured,
        SelectChoice1,
        Attack,
        AttackPlayer,
        EndTurn,
        FastForward
    }
}
