namespace SasukeShippudenMod.Survivors.SasukeShippuden.Components
{
    // Marks a state that holds the Chidori in the hand. SasukeCast clears the hand's lightning
    // once the Body state machine leaves every such state.
    public interface IChidoriState
    {
    }
}
