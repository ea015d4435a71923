/*
 * Adds a typed data field and cached validation to a brick module. Setting DataField re-runs the
 * validator, then raises BrickModuleChanged and then DataFieldChanged. ClearWithoutSaving empties
 * the field, calls the DataFieldCleared hook and re-validates, but raises only BrickModuleChanged.
 * Validation results are kept in errorList, which is filled on the first read of ErrorList and
 * refreshed on every change. IsValid and SingleErrorText both read from that list.
 */
using System;
using System.Linq;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.Validators;
using GardeLor.App.Core.Services.ModuleValidationErrors;

namespace GardeLor.App.Core.Services.BrickModules
{
	public abstract class AbstractBrickModule<TBrick, TField> : AbstractBrickModule<TBrick>, IBrickModuleWithDataField, IBrickModuleWithValidation
			where TBrick : AbstractBrick
			where TField : class, IDataField
	{
		protected TField dataField;

		protected AbstractBrickModule(TBrick brick, IDataField dataField, IContainerModule parent)
			: base(brick, parent)
		{
			// The validator is created on first use, so an override of CreateNewValidator runs
			// after construction has finished rather than inside it.
			validator = new Lazy<IModuleValidator>(CreateNewValidator);

			// A null field is allowed and leaves IsValueEmpty true, but a non-null field of
			// another type throws.
			if (dataField != null && !(dataField is TField))
				throw new ArgumentException("dataField of wrong type");

			this.dataField = (TField)dataField;
		}

		protected internal override void OnIsActiveChanged()
		{
			base.OnIsActiveChanged();
			// An activity change also counts as a field change for listeners of DataFieldChanged.
			DataFieldChanged?.Invoke();
		}

		IDataField IBrickModuleWithDataField.DataField => DataField;

		public virtual TField DataField
		{
			get { return dataField; }

			protected set
			{
				dataField = value;
				OnDataFieldChanged();
			}
		}

		public event Action BrickModuleChanged;

		public event Action DataFieldChanged;

		protected internal System.Collections.Generic.IEnumerable<IModuleValidationError> ErrorList
		{
			get
			{
				if (errorList == null)
					Validate();

				return errorList;
			}
		}

		protected GardeLor.App.Core.Services.Validators.IModuleValidator Validator => validator.Value;

		public virtual bool IsValueEmpty => DataField == null;

		public void ClearWithoutSaving()
		{
			dataField = default(TField);

			DataFieldCleared();

			OnBrickModuleChanged();
		}

		public bool IsValid
			=> !ErrorList.Any();

		public string SingleErrorText()
			=> ErrorList.FirstOrDefault()?.ErrorText() ?? string.Empty;

		System.Collections.Generic.IReadOnlyList<IModuleValidationError> errorList;
		readonly Lazy<IModuleValidator> validator;

		protected virtual IModuleValidator CreateNewValidator()
			=> new DefaultBrickModuleValidator(this);

		protected virtual void DataFieldCleared()
		{
		}

		protected void OnBrickModuleChanged()
		{
			Validate();

			BrickModuleChanged?.Invoke();
		}

		protected void OnDataFieldChanged()
		{
			OnBrickModuleChanged();

			DataFieldChanged?.Invoke();
		}

		[System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(errorList))]
		protected void Validate()
			=> errorList = Validator.Validate().ToList();
	}
}
