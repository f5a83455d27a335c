/*
 * Wraps one Entity Framework DbContext for a single unit of work, built over a new SqlConnection
 * that copies the session's connection string. The constructor flag picks either a catalog
 * context, which also exposes the TempProducts and ProductCatalogs sets, or the main document
 * context. Each repository factory method returns a new repository constructed with this instance.
 * Callers save through those repositories and then call SaveChanges here, which turns Entity
 * Framework failures into exceptions with readable messages. Dispose releases the context.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Data.SqlClient;
using System.Linq;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Repository;
using DALRETRO.Domain.Repository.Internal;
using DALRETRO.Domain.Models.Document;

namespace DALRETRO.Domain.Internal
{
	public class UnitOfWork : IUnitOfWork
	{
		/// <summary>
		/// The owning session; the constructor requires that its Connection already exists.
		/// </summary>
		public readonly SessionManager Session;
		public readonly DbContext Context;
		public StaticCatalogs Catalogs;
		/// <summary>
		/// Records which context type was built; TempProducts and ProductCatalogs are set only when
		/// this is true.
		/// </summary>
		public bool IsCatalogs;

		public SqlConnection Connection { get; private set; }

		public DbSet<TempProduct> TempProducts { get; private set; }
		public DbSet<ProductCatalog> ProductCatalogs { get; private set; }

		public UnitOfWork(SessionManager session, bool isCatalogs = false)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}

			if (session.Connection == null)
			{
				throw new Exception("Session is not Connected to DB!");
			}
			
			Session = session;
			IsCatalogs = isCatalogs;
			// A separate connection object from the session's own, so work done through this
			// context does not share the session's raw SQL connection.
			Connection = new SqlConnection(session.Connection.ConnectionString);

			// The cast gives both branches of the conditional a common type; each context gets the
			// model that matches its kind from the session.
			Context = isCatalogs ? (DbContext) new CatalogContext(Connection, session.CatalogModel) : new DalretroContext(Connection, session.Model);
			Catalogs = session.Catalogs;

			// On a non-catalog unit these two sets stay null, so code that reads them must run on
			// a catalog unit.
			if (isCatalogs)
			{
				TempProducts = Context.Set<TempProduct>();
				ProductCatalogs = Context.Set<ProductCatalog>();
			}
		}

		public DbContext GetDbContext()
		{
			return Context;
		}

		/// <summary>
		/// Only the context is disposed here, and this ends the unit; repositories created from it
		/// should not be used afterwards.
		/// </summary>
		public void Dispose()
		{
			Context.Dispose();
		}

		/// <summary>
		/// On success, returns the count that DbContext.SaveChanges reports for entries written.
		/// </summary>
		public int SaveChanges()
		{
			try
			{
				var count = Context.SaveChanges();
				return count;
			}
			catch (DbUpdateException dbException)
			{
				// The message is rewritten only when there are two levels of inner exception, and
				// it takes the innermost message; otherwise the original exception is rethrown
				// unchanged.
				if (dbException.InnerException != null && dbException.InnerException.InnerException != null)
				{
					var entries = "";
					if (dbException.Entries != null)
					{
						// Entity type names are joined with no separator, so entities of types A
						// and B give "AB".
						entries = dbException.Entries.Aggregate(entries, (current, entry) => current + entry.Entity.GetType().ToString());
					}

					var message = dbException.InnerException.InnerException.Message;
					// The new exception carries only this text; the original exception is not
					// attached as its inner exception.
					throw new DbUpdateException(string.Format("SaveChanges. Validation Error: {0} \nEntries: {1}", message, entries));
				}
				throw;
			}
			catch (DbEntityValidationException ex)
			{
				// Every validation error from every failed entity is flattened into one string,
				// with items appended back to back and no separator.
				var sb = new System.Text.StringBuilder();

				foreach (var failure in ex.EntityValidationErrors)
				{
					foreach (var error in failure.ValidationErrors)
					{
						var item = string.Format("Class: {0}, Property: {1}, Error: {2}", failure.Entry.Entity.GetType().FullName, error.PropertyName, error.ErrorMessage);
						sb.Append(item);
					}
				}

				throw new DbEntityValidationException(string.Format("SaveChanges. Validation Error: {0}", sb));
			}
		}

		/// <summary>
		/// Конкретная реализация GenericRepository
		/// </summary>
		public IGenericRepository<T> GenericRepository<T>() where T : Models.EntityBase
		{
			// Each call creates a new repository bound to this unit, so calling it twice gives two
			// instances over the same unit.
			return new GenericRepository<T>(this);
		}		

		public ISpecificationRepository SpecificationRepository()
		{
			return new SpecificationRepository(this);
		}
		public IFormatDtRepository FormatDtRepository()
		{
			return new FormatDtRepository(this);
		}		
		public IGoodsTSRepository GoodsTSRepository()
		{
			return new GoodsTSRepository(this);
		}
		public INomenclatureRepository NomenclatureRepository()
		{
			return new NomenclatureRepository(this);
		}
		public ISchemaRepository SchemaRepository()
		{
			return new SchemaRepository(this);
		}
		
		public IUserRepository UserRepository()
		{
			return new UserRepository(this);
		}

		public IDocumentsRepository DocumentsRepository()
		{
			return new DocumentsRepository(this);
		}

		public IPurchaseInvoiceRepository PurchaseInvoiceRepository()
		{
			return new PurchaseInvoiceRepository(this);
		}

		public IPurchaseInvoicePTRepository PurchaseInvoicePTRepository()
		{
			return new PurchaseInvoicePTRepository(this);
		}

		public IExpenseInvoiceRepository ExpenseInvoiceRepository()
		{
			return new ExpenseInvoiceRepository(this);
		}

		public IFSReceiptRepository FSReceiptRepository()
		{
			return new FSReceiptRepository(this);
		}

		public IFSExpenseRepository FSExpenseRepository()
		{
			return new FSExpenseRepository(this);
		}

		public ICSReceiptRepository CSReceiptRepository()
		{
			return new CSReceiptRepository(this);
		}

		public IExpressDTRepository ExpressDTRepository()
		{
			return new ExpressDTRepository(this);
		}

		public IMnrProductComplianceRepository MnrProductComplianceRepository()
		{
			return new MnrProductComplianceRepository(this);
		}

	}
}
