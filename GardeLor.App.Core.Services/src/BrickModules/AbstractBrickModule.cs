/*
 * Base for a module bound to one brick inside a parent container. It holds the brick, its id and
 * its parent, and builds its descriptor from the parent's descriptor. It tracks whether it is
 * active through an optional rule, whose change notifications are forwarded as IsActiveChanged.
 */
using System;
using System.Linq.Expressions;
using System.Diagnostics;
using GardeLor.App.Core.Shared.Ensure;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.SmapToken;

namespace GardeLor.App.Core.Services.BrickModules
{
	[DebuggerDisplay("{Brick.BrickId} - {Brick.Label}")]
	public abstract class AbstractBrickModule<TBrick> : IBrickModule
		where TBrick : AbstractBrick
	{
		private BrickIsActiveRule isActiveRule;
		private readonly PageModuleDescriptor pageModuleDescriptor;

		protected AbstractBrickModule(TBrick brick, IContainerModule parent)
		{
			Brick = brick;
			Parent = parent;
			// This runs after Brick is assigned because the expression reads Brick.BrickId, and
			// the page descriptor below needs both BrickId and Parent to be set first.
			BrickId = EnsureNotNull.ForArgumentMember<string>(() => Brick.BrickId);
			pageModuleDescriptor = ModuleDescriptor.GetPageModuleDescriptor() ?? throw new InvalidOperationException();
		}

		public TBrick Brick { get; }

		public string BrickId { get; }

		AbstractBrick IBrickModule.Brick => Brick;

		public TokenDescriptor SmapToken => pageModuleDescriptor.SmapToken;

		public IModule Parent { get; }

		/// <summary>
		/// Built anew on each access from BrickId and the parent's descriptor.
		/// </summary>
		public BrickModuleDescriptor ModuleDescriptor => new BrickModuleDescriptor(BrickId, Parent.ModuleDescriptor);

		IModuleDescriptor IModule.ModuleDescriptor => ModuleDescriptor;

		public Guid DataRecordId => ModuleDescriptor.DataRecordId();

		/// <summary>
		/// Without a rule the module counts as active.
		/// </summary>
		public virtual bool IsActive => IsActiveRule?.IsActive ?? true;

		public virtual bool IsVisible => IsActive;

		public bool IsWithinVisibleGroup { get; set; }

		public BrickIsActiveRule IsActiveRule
		{
			get => isActiveRule;
			set
			{
				// The old rule is unhooked before the new one is hooked, so a module listens to at
				// most one rule, and assigning the same rule again changes nothing.
				if (isActiveRule == value) return;

				if (isActiveRule != null)
					isActiveRule.IsActiveChanged -= OnIsActiveChanged;

				isActiveRule = value;

				if (isActiveRule != null)
					isActiveRule.IsActiveChanged += OnIsActiveChanged;
			}
		}

		public event EventHandler IsActiveChanged;

		protected internal virtual void OnIsActiveChanged()
		{
			IsActiveChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
