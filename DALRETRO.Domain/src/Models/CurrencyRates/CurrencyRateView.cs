/*
 * A view row for one currency rate that raises PropertyChanged when its values change. Setting
 * Currency also notifies the three properties read through it. RequestDate and EventDate both
 * notify IsActual, which compares their calendar dates. Every setter returns early, with no
 * notification, when the new value equals the stored one.
 */
using System;
using System.ComponentModel;
using DALRETRO.Domain.Annotations;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Models.CurrencyRates
{
	/// <summary>
	/// Класс для отображения курсов валют
	/// </summary>
	public class CurrencyRateView : INotifyPropertyChanged
	{
		public Guid ID { get; set; }
		private Currency currency;

		public Currency Currency
		{
			get { return currency; }
			set
			{
				// The static Equals handles null on either side, so assigning null twice raises
				// nothing.
				if (Equals(value, currency))
				{
					return;
				}
				currency = value;
				OnPropertyChanged("Currency");
				OnPropertyChanged("CurrencyID");
				OnPropertyChanged("ShortName");
				OnPropertyChanged("NameAlpha3");
			}
		}

		/// <summary>
		/// CurrencyID, ShortName and NameAlpha3 read straight through Currency, so Currency must be
		/// set before any of them is read.
		/// </summary>
		public Guid CurrencyID
		{
			get { return Currency.ID; }
		}
		public string ShortName
		{
			get { return Currency.ShortName; }
		}

		public string NameAlpha3
		{
			get { return Currency.Alpha3; }
		}

		private bool isManual;

		public bool IsManual
		{
			get { return isManual; }
			set
			{
				if (value.Equals(isManual))
				{
					return;
				}
				isManual = value;
				OnPropertyChanged("IsManual");
			}
		}

		private DateTime requestDate;

		public DateTime RequestDate
		{
			get
			{
				return requestDate;
			}
			set
			{
				if (value.Equals(requestDate))
				{
					return;
				}
				requestDate = value;
				OnPropertyChanged("RequestDate");
				OnPropertyChanged("IsActual");
			}
		}

		public bool IsActual
		{
			get
			{
				// An unset event date always makes the rate not actual.
				if (!EventDate.HasValue) return false;
				DateTime eventDate = EventDate.Value;
				// Only year, month and day are compared, so a request at 09:00 and an event at
				// 18:30 on the same day count as actual.
				return requestDate.Year == eventDate.Year &&
				       requestDate.Month == eventDate.Month &&
				       requestDate.Day == eventDate.Day;
			}
		}

		private DateTime? eventDate;

		public DateTime? EventDate
		{
			get
			{
				return eventDate;
			}
			set
			{
				// Nullable Equals treats two nulls as equal, so clearing an already empty date
				// raises nothing.
				if (value.Equals(eventDate))
				{
					return;
				}
				eventDate = value;
				OnPropertyChanged("EventDate");
				OnPropertyChanged("IsActual");
			}
		}

		private decimal rate;

		public decimal Rate
		{
			get { return rate; }
			set
			{
				if (value == rate)
				{
					return;
				}
				rate = value;
				OnPropertyChanged("Rate");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged(string propertyName)
		{
			// The handler is copied to a local first, so a subscriber that detaches between the
			// null check and the call cannot cause a null invocation.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
