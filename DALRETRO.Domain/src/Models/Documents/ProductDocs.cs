/*
 * Adds expense routing and pack tracking to Product, and presents a document header's Products
 * collection as an ordered list. ProductItems shows the products sorted by OrderView, optionally
 * without virtual ones, and hands out increasing OrderView values as items are added. It raises
 * CollectionChanged unless notifications are held off between BeginUpdate and EndUpdate.
 * Enumeration goes through ProductEnumerator, which stamps the header and a running position onto
 * each product as it is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Serialization;
using DALRETRO.Core;
using DALRETRO.Domain.Annotations;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using Newtonsoft.Json;

namespace DALRETRO.Domain.Models.Documents
{
	/// <summary>
	/// Товар
	/// </summary>
	public partial class Product : EntityBase, IMNRProduct, IPaymentProduct, IProductDocs
	{
		#region  //Дополнительные сборы

		public void SetAddExpensesValue(ParameterType parameter, decimal? value)
		{
			// A null value clears the chosen expense; any ParameterType outside the ten expense
			// kinds throws.
			switch (parameter)
			{
				case ParameterType.AddExpenses1: AddExpenses1 = value; break;
				case ParameterType.AddExpenses2: AddExpenses2 = value; break;
				case ParameterType.AddExpenses3: AddExpenses3 = value; break;
				case ParameterType.AddExpenses4: AddExpenses4 = value; break;
				case ParameterType.AddExpenses5: AddExpenses5 = value; break;
				case ParameterType.AddExpenses6: AddExpenses6 = value; break;
				case ParameterType.AddExpenses7: AddExpenses7 = value; break;
				case ParameterType.AddExpenses8: AddExpenses8 = value; break;
				case ParameterType.AddExpenses9: AddExpenses9 = value; break;
				case ParameterType.AddExpenses10: AddExpenses10 = value; break;
				default:
					throw new Exception("Unknown parameter addExpenses.");
			}
		}

		#endregion

		/// <summary>
		/// Описание видов упаковок
		/// </summary>
		[XmlIgnore]
		[NotMapped]
		public TempPack TempPack
		{
			get
			{
				// The TempPack is created on first read and then reused, so descriptions build up
				// across reads.
				if (tp == null)
				{
					tp = new TempPack();
				}
				// Each read with a positive PackCountPart records the current PackDescription;
				// AddPackPart drops empty and repeated ones.
				if (PackCountPart > 0)
				{
					tp.AddPackPart(PackDescription);
				}
				return tp;
			}
		}

		private static readonly JsonSerializerSettings containersJsonSettings = new JsonSerializerSettings {NullValueHandling = NullValueHandling.Ignore };
	}

	/// <summary>
	/// Временная структура, хранит описания видов упаковок
	/// </summary>
	public class TempPack
	{
		private readonly HashSet<string> packs = new HashSet<string>();

		/// <summary>
		/// Метод обновляющий состояния видов упаковок
		/// </summary>
		public void AddPackPart(string packDescription)
		{
			// Null and empty descriptions are never recorded.
			if (string.IsNullOrEmpty(packDescription))
			{
				return;
			}
			if (!IsAddedpart(packDescription))
			{
				packs.Add(packDescription);
			}
		}

		/// <summary>
		/// Проверяет состояние части упаковок
		/// </summary>
		public bool IsAddedpart(string packDescription)
		{
			return packs.Contains(packDescription);
		}
	}

	/// <summary>
	/// Итератор по товарам
	/// </summary>
	internal class ProductEnumerator : IEnumerator<Product>
	{
		public ProductEnumerator(DocHeader header, IEnumerator<Product> select)
		{
			Position = 0;
			Header = header;
			Select = select;
		}

		protected DocHeader Header;

		protected IEnumerator<Product> Select;

		protected int Position;

		public Product Current
		{
			get
			{
				// Reading Current writes DocHeader and Position onto the product itself; virtual
				// products get a null position.
				var p = Select.Current;
				p.DocHeader = Header;
				p.Position = p.IsVirtual ? (int?)null : Position;
				return p;
			}
		}

		object IEnumerator.Current => Current;

		public bool MoveNext()
		{
			var move = Select.MoveNext();

			// Only non-virtual products advance the counter, and it is raised before Current is
			// read. For a sequence of product, virtual, product, the first reads position 1, the
			// virtual reads null, and the next reads 2.
			if (move && !Current.IsVirtual)
			{
				Position++;
			}

			return move;
		}

		public void Reset()
		{
			// Restarting the counter makes a second pass number the products from 1 again.
			Position = 0;
			Select.Reset();
		}

		public void Dispose()
		{
			Select.Dispose();
		}
	}

	/// <summary>
	/// Список товаров
	/// </summary>
	public class ProductItems : IList<Product>, INotifyCollectionChanged
	{
		/// <summary>
		/// Параметры ордера
		/// </summary>
		private int orderView;

		/// <summary>
		/// Заголовок
		/// </summary>
		public DocHeader Header { get; protected set; }

		/// <summary>
		/// Обновление номера ордера
		/// </summary>
		public void SetOrderView(int value)
		{
			// The next Add uses this value plus one. After SetOrderView(10), the next product gets
			// OrderView 11.
			orderView = value;
		}

		/// <summary>
		/// Из продуктов расхода скрыты виртуальные
		/// </summary>
		private IEnumerable<Product> ItemsIe
		{
			get
			{
				// Count treats this null as zero items.
				if (Header == null || Header.Products == null)
				{
					return null;
				}

				// Each read builds a new query over Header.Products, so every caller sees the
				// current contents in current OrderView order.
				if (!isHideVirtual)
				{
					return Header?.Products
						.Select(e => e)
						.OrderBy(e => e.OrderView);
				}
				else
				{
					return Header?.Products
					.Select(e => e)
					.Where(e => !e.IsVirtual)
					.OrderBy(e => e.OrderView);
				}
				
			}
		}

		private readonly bool isHideVirtual;

		/// <summary>
		/// Конструктор по умолчанию
		/// </summary>
		public ProductItems(DocHeader header, bool isHideVirtual = true)
		{
			// With the counter at 0, the first Add gives OrderView 1 unless SetOrderView has
			// changed it.
			orderView = 0;
			this.isHideVirtual = isHideVirtual;
			IsReadOnly = false;
			Header = header;
			allowCollectionChanged = true;
		}

		private bool allowCollectionChanged;

		/// <summary>
		/// Запрещает CollectionChanged.
		/// Используется при групповой работе с коллекцией.
		/// </summary>
		public void BeginUpdate()
		{
			allowCollectionChanged = false;
		}

		/// <summary>
		/// Разрешает CollectionChanged.
		/// ВАЖНО: после включения CollectionChanged будет выполнен.
		/// </summary>
		public void EndUpdate()
		{
			// A Reset is raised even when nothing changed between the two calls.
			allowCollectionChanged = true;
			var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
			CollectionChanged?.Invoke(this, e);
		}

		/// <summary>
		/// Событие изменения коллекции
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		public IEnumerator<Product> GetEnumerator()
		{
			return new ProductEnumerator(Header, ItemsIe.GetEnumerator());
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public Product Add()
		{
			var pr = new Product();
			Add(pr);
			return pr;
		}

		public Product AddVirtual()
		{
			var v = Add();
			// The flag is set only after Add has numbered the product and raised its Add event.
			v.IsVirtual = true;
			return v;
		}

		/// <summary>
		/// Добавляет элемент в конец списка
		/// </summary>
		public void Add(Product item)
		{
			// The counter is bumped before use: with the counter at 3, the item gets OrderView 4.
			orderView++;
			item.OrderView = orderView;
			Header.Products.Add(item);
			item.DocHeader = Header;

			if (allowCollectionChanged && CollectionChanged != null)
			{
				var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item);
				CollectionChanged.Invoke(this, e);
			}
		}

		/// <summary>
		/// Добавляет элемент после указанной позиции
		/// </summary>
		public void Insert(Product positionProduct, Product newProduct)
		{
			// Every product ordered after positionProduct moves up one, so the new product can
			// take positionProduct.OrderView + 1. With orders 1, 2, 3 and an insert after the
			// product at 2, the old 3 becomes 4 and the new one gets 3. The counter is also raised
			// so a later Add still lands at the end.
			var products = Header.Products.OrderBy(pl => pl.OrderView).ToList();

			for (var i = products.IndexOf(positionProduct) + 1; i < Header.Products.Count; i++)
			{
				products[i].OrderView = products[i].OrderView + 1;
			}
			orderView++;
			newProduct.OrderView = positionProduct.OrderView + 1;
			Header.Products.Add(newProduct);
			newProduct.DocHeader = Header;

			if (allowCollectionChanged && CollectionChanged != null)
			{
				var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newProduct);
				CollectionChanged.Invoke(this, e);
			}
		}

		public void Clear()
		{
			// Clear resets the counter and raises a Reset whether or not BeginUpdate is in effect.
			orderView = 0;
			Header.Products.Clear();

			if (CollectionChanged != null)
			{
				var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
				CollectionChanged.Invoke(this, e);
			}
		}

		public bool Contains(Product item)
		{
			return Header.Products.Contains(item);
		}

		public void CopyTo(Product[] array, int arrayIndex)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array", "Null array reference");
			}
			if (arrayIndex < 0)
			{
				throw new ArgumentOutOfRangeException("arrayIndex", "Index is out of range");
			}
			if (array.Rank > 1)
			{
				throw new ArgumentException("Array is multi-dimensional", "array");
			}
			if (arrayIndex == 0)
			{
				ItemsIe.ToList().CopyTo(array, arrayIndex);
			}
		}

		public bool Remove(Product item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			// A Reset is raised, not a Remove, and only when the item was found and notifications
			// are allowed.
			var contains = Header.Products.Remove(item);
			if (allowCollectionChanged && CollectionChanged != null && contains)
			{
				var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
				CollectionChanged.Invoke(this, e);
			}

			return contains;
		}
		/// <summary>
		/// Counts the visible view, so while virtual products are hidden it can be lower than
		/// Header.Products.Count.
		/// </summary>
		public int Count => ItemsIe != null ? ItemsIe.Count() : 0;

		public bool IsReadOnly { get; private set; }

		public int IndexOf(Product item)
		{
			// The index is a position in the sorted visible view, not in Header.Products.
			return ItemsIe.ToList().IndexOf(item);
		}

		public void Insert(int index, Product item)
		{
			item.DocHeader = Header;
			// The item takes the order of the one shown at index, which moves up by one with
			// every item after it; at the end it is ordered as Add orders it.
			var orderViewAt = ItemsIe.ElementAtOrDefault(index)?.OrderView ?? ++orderView;
			// With visible orders 1, 2, 3, Insert(1, x) takes orderViewAt 2, turns 2 and 3 into 3
			// and 4, and gives x the value 2. Header.Products must be an IList for the cast that
			// follows.
			foreach (var product in Header.Products.Where(p => p.OrderView >= orderViewAt))
				product.OrderView++;
			item.OrderView = orderViewAt;
			((IList<Product>)Header.Products).Insert(index, item);
		}

		public void RemoveAt(int index)
		{
			// The index is resolved in the sorted visible view, and no CollectionChanged is
			// raised.
			Header.Products.Remove(ItemsIe.ElementAt(index));
		}
		public Product this[int index]
		{
			get
			{
				if (index < 0)
				{
					throw new ArgumentOutOfRangeException("index");
				}
				if (index >= Count)
				{
					throw new ArgumentOutOfRangeException("index");
				}

				var item = ItemsIe.ElementAt(index);
				// The getter stamps a 1-based Position on the returned product.
				item.Position = index + 1;
				return item;
			}
			set
			{
				if (index < 0)
				{
					throw new ArgumentOutOfRangeException("index");
				}
				if (index >= Count)
				{
					throw new ArgumentOutOfRangeException("index");
				}

				value.DocHeader = Header;
				var products = (IList<Product>)Header.Products;
				var old = ItemsIe.ElementAt(index);
				// The replacement takes over the old product's OrderView and its slot in
				// Header.Products, so the sort order stays the same; no CollectionChanged is
				// raised.
				value.OrderView = old.OrderView;
				products[products.IndexOf(old)] = value;
			}
		}
	}
}
