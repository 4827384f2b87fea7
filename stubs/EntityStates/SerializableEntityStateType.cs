// Stand-in for the game's EntityStates's EntityStates.SerializableEntityStateType: the members the mod calls, not the real library.
using System;

namespace EntityStates
{
    // A state type kept on a prefab; a machine makes a new state of it when it enters it.
    public partial struct SerializableEntityStateType
    {
        private Type type;

        public SerializableEntityStateType(Type stateType)
        {
            type = stateType != null && typeof(EntityState).IsAssignableFrom(stateType) ? stateType : null;
        }

        internal Type stateType
        {
            get => type;
            set => type = value != null && typeof(EntityState).IsAssignableFrom(value) ? value : null;
        }
    }
}
