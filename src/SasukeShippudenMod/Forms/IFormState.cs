namespace SasukeShippudenMod.Forms {

	/// <summary>Marks a state that belongs to the form: <see cref="FormController"/> ends it when the form ends.</summary>
	public interface IFormState {
	}
}
