namespace Zalritor {
	/// <summary>Something that handles a shot's hit itself.</summary>
	public interface IHitable {
		void Hit();
	}//IHitable
}//Zalritor
