/*
 * Saves recent-search rows through RecentSearchRepository and reads them back by id, as a list and
 * by a parameterised SQL query, then deletes them one at a time and all at once. The second test
 * writes a row, reopens the database and reads the row through a new repository.
 */
using System;
using System.Linq;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.DataAccessLayer;
using Xunit;

namespace ObnevioMobile.Tests.Core
{
  /// <summary>
  /// Rows kept by an EntityRepository in the app's SQLite file (sqlite-net) through EntityDatabase.
  /// </summary>
  public class StorageTests : CoreAppTest
  {
    /// <summary>
    /// Builds a row where only the id, the text and the minute of its UTC time vary.
    /// </summary>
    private static RecentSearchEntity Search(int id, string text, int minute)
    {
      return new RecentSearchEntity { Id = id, RepositoryKey = "repo", UserKey = "jo", Text = text, LastSearchTime = new DateTime(2024, 5, 1, 10, minute, 0, DateTimeKind.Utc) };
    }

    [Fact]
    public void SavingAnExistingIdUpdatesItsRowAndDeletesRemoveRows()
    {
      var repository = new RecentSearchRepository();
      repository.SaveEntity(Search(1, "invoice", 1));
      repository.SaveEntity(Search(2, "contract", 2));
      // Id 1 is saved again with new text at minute 3, so the table still holds two rows and row 1
      // now reads "invoice 2024" at 10:03.
      repository.SaveEntity(Search(1, "invoice 2024", 3));

      var rows = repository.GetEntities().OrderBy(r => r.Id).ToList();
      Assert.Equal(new[] { "invoice 2024", "contract" }, rows.Select(r => r.Text));
      // DateTime equality compares ticks only, so the expected value matches the stored one
      // without a UTC kind.
      Assert.Equal(new DateTime(2024, 5, 1, 10, 3, 0), repository.GetEntity(1).LastSearchTime);
      Assert.Equal("contract", Assert.Single(repository.Query("SELECT * FROM RecentSearchEntity WHERE Text = ?", "contract")).Text);

      // DeleteEntity returns the number of rows removed, which is 1 for the existing id 2.
      Assert.Equal(1, repository.DeleteEntity(2));
      Assert.Null(repository.GetEntity(2));
      repository.DeleteAll();
      Assert.Empty(repository.GetEntities());
    }

    [Fact]
    public void RowsSurviveReopeningTheDatabaseFile()
    {
      new RecentSearchRepository().SaveEntity(Search(7, "invoice", 1));

      ReopenDatabase();

      Assert.Equal("invoice", new RecentSearchRepository().GetEntity(7).Text);
    }
  }
}
