// Stand-in for the product's data store assembly (Torritix.SupportAssist.Client.DataStore): a unit of
// work over NHibernate and SQLite, with the Fluent maps found in the assembly of its type argument.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using NHibernate;
using NHibernate.Tool.hbm2ddl;

namespace Torritix.SupportAssist.Client.DataStore
{
    /// <summary>
    /// Rows of one entity type
    /// </summary>
    public interface IRepository<E>
    {
        /// <summary>
        /// All rows, read into a list; they stay attached, so edits to them are written on commit.
        /// </summary>
        IList<E> Read();
        void Create(IEnumerable<E> entities);
        void Delete(IEnumerable<E> entities);
    }

    /// <summary>
    /// Transactions over one database
    /// </summary>
    public interface IUnitOfWork<T>
    {
        void BeginTransaction();
        void CommitTransaction();
        void RollbackTransaction();
        IRepository<E> Repository<E>() where E : class;
    }

    /// <summary>
    /// One open session on the SQLite file; the tables of T's assembly's maps are created or updated when it is built.
    /// </summary>
    public class UnitOfWork<T> : IUnitOfWork<T>
    {
        private readonly ISession session;
        private ITransaction transaction;

        public UnitOfWork(string dbFilePath)
        {
            ISessionFactory sessionFactory = Fluently.Configure()
                .Database(SQLiteConfiguration.Standard.UsingFile(Path.GetFullPath(dbFilePath)))
                .Mappings(m => m.FluentMappings.AddFromAssemblyOf<T>())
                .ExposeConfiguration(configuration => new SchemaUpdate(configuration).Execute(false, true))
                .BuildSessionFactory();
            session = sessionFactory.OpenSession();
        }

        public void BeginTransaction()
        {
            transaction = session.BeginTransaction();
        }

        public void CommitTransaction()
        {
            transaction.Commit();
        }

        public void RollbackTransaction()
        {
            if (transaction != null && transaction.IsActive)
                transaction.Rollback();
            session.Clear();
        }

        public IRepository<E> Repository<E>() where E : class
        {
            return new Repository<E>(session);
        }
    }

    internal sealed class Repository<E> : IRepository<E> where E : class
    {
        private readonly ISession session;

        public Repository(ISession session)
        {
            this.session = session;
        }

        public IList<E> Read()
        {
            return session.Query<E>().ToList();
        }

        public void Create(IEnumerable<E> entities)
        {
            foreach (var entity in entities)
                session.Save(entity);
        }

        public void Delete(IEnumerable<E> entities)
        {
            foreach (var entity in entities)
                session.Delete(entity);
        }
    }
}
