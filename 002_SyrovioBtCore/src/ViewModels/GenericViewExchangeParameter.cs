namespace Syrovio.Bt.Core.ViewModels
{
	public class GenericViewExchangeParameter<T>
	{
		/// <summary>
		/// Gets or sets the parameter title. This title is supposed to be shown in one of the page headers.
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// Gets or sets the parameter to exchange. This can be anything from a list of fields to change
		/// to a more complex object, whatever it is needed.
		/// </summary>
		public T Data { get; set; }

		/// <summary>
		/// Gets or sets the state in which this exchange parameter is returned.
		/// </summary>
		public ReturnState ReturnState { get; set; }
	}
}
