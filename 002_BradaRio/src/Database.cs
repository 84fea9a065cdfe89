using System;
using System.IO;
using BradaRio.Models;
using SQLite;

namespace BradaRio
{
    /// <summary>
    /// The app's SQLite database: one connection on a file in the app's data folder, opened with
    /// every table the app stores on first use.
    /// </summary>
    public static class Database
    {
        private static readonly Lazy<SQLiteConnection> _connection = new Lazy<SQLiteConnection>(Open);

        public static SQLiteConnection Connection => _connection.Value;

        private static SQLiteConnection Open()
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            var connection = new SQLiteConnection(Path.Combine(folder, "BradaRio.db3"));
            connection.CreateTable<AnimalModel>();
            connection.CreateTable<AlertModel>();
            connection.CreateTable<TransitionAlertModel>();
            connection.CreateTable<GroupAlertModel>();
            connection.CreateTable<GroupModel>();
            connection.CreateTable<PhysicalGroupModel>();
            connection.CreateTable<DeviceModel>();
            connection.CreateTable<ActionAlertModel>();
            connection.CreateTable<Setting>();
            connection.CreateTable<FmcCommandDatabaseModel>();
            connection.CreateTable<FmcCommandActionLogModel>();
            return connection;
        }
    }
}
