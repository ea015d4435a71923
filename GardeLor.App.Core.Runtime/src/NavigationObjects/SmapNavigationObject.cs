/*
 * Parameter objects for navigation: a token id for the start screen, or a token plus page and
 * record for the presenter.
 */
using System;

namespace GardeLor.App.Core.Runtime.NavigationObjects
{
	public class SmapNavigationObject
	{
		public Guid TokenId { get; set; }
	}

	public class SmapPresenterNavigationObject
	{
		public Guid TokenId { get; set; }

		public string? PageId { get; set; }
		public Guid DataRecordId { get; set; }
	}
}
