/*
 * Takes one person through the person and custom field services on a started temporary database.
 * The person is created, edited, given a text field answer, and then soft deleted and restored.
 * The field also gets two options, and one is reordered. Some checks read the database file
 * directly through Scalar, so they see the stored rows rather than the services' models.
 * ListManagePerson(1) must hold exactly this person whenever it is expected to list them.
 */
using Domain.Entities.CustomFields;
using Domain.Models.CustomField;
using Domain.Models.Person;
using Domain.Services;

namespace Domain.Tests;

public class PeopleTests
{
    private static readonly CancellationToken ct = CancellationToken.None;

    [Fact]
    public async Task PersonIsCreatedUpdatedListedDeletedAndRestoredWithFieldAnswers()
    {
        using var db = new TestDatabase().Start();
        var people = db.Get<PersonService>();
        var fields = db.Get<CustomFieldService>();

        int id = await people.CreateFromModel(1, new ManagePersonModel { FirstName = "Ann", LastName = "Lee", IdNumber = "E1" }, ct);
        var person = await people.GetManagePersonModel(1, id, ct);
        person.Company = "Acme";
        // UpdateFromModel takes the model read just above, with only Company changed.
        Assert.True(await people.UpdateFromModel(person, ct));
        Assert.Equal("Acme", Assert.Single(await db.Get<PersonService>().ListManagePerson(1, ct)).Company);

        var field = new ManageFieldModel { ShortName = "Dept", Prompt = "Department", FieldType = FieldType.Text };
        // field.Id is read after Create and used as the field reference for both the answer and
        // the options.
        await fields.Create(field, 1);
        await fields.CreatePersonAnswer(new List<ManageFieldAnswerModel> { new() { ManageFieldID = field.Id, Value = "Lab" } }, id, ct);
        // The answer comes back with its ManageField loaded, so its ShortName can be compared.
        var answer = Assert.Single(await db.Get<CustomFieldService>().GetPersonAnswer(id, ct));
        Assert.Equal(("Lab", "Dept"), (answer.Value, answer.ManageField.ShortName));

        // Here ManageFieldOptionId carries the field's id. In UpdateOption below it carries an
        // option's id instead.
        await fields.CreateOption(field, new ManageFieldOptionModel { ManageFieldOptionId = field.Id, Value = "Lab", Order = 0 });
        await fields.CreateOption(field, new ManageFieldOptionModel { ManageFieldOptionId = field.Id, Value = "Shop", Order = 1 });
        // The group_concat check below shows the table holds only these two options, so the
        // highest Id is "Shop".
        var shop = (long)db.Scalar("SELECT MAX(Id) FROM CustomFieldOptions")!;
        // Only Order is given, as 5. The expected "Shop 5" shows the value is kept and the order
        // moves from 1 to 5.
        await fields.UpdateOption(field, new ManageFieldOptionModel { ManageFieldOptionId = (int)shop, Order = 5 }, ct);
        // Order is quoted because it is an SQL keyword. Each row joins as value, space, order,
        // with commas between rows.
        Assert.Equal("Lab 0,Shop 5", db.Scalar("SELECT group_concat(Value || ' ' || \"Order\", ',') FROM CustomFieldOptions"));

        // The person is hidden from the listing and then returned, so the row is kept rather than
        // removed.
        Assert.True(await people.SoftDelete(id, ct));
        Assert.Empty(await db.Get<PersonService>().ListManagePerson(1, ct));
        Assert.True(await db.Get<PersonService>().UnDelete(id, ct));
        Assert.Single(await db.Get<PersonService>().ListManagePerson(1, ct));
    }
}
