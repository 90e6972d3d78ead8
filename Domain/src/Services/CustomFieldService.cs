/*
 * Stores and reads per-organization custom fields, their options and per-person answers through
 * the DbContext inherited from BaseService, copying entity properties to and from the ManageField*
 * models by hand. Single-item reads return a new model with default values instead of null when no
 * row matches. Answer writes for Number fields parse the answer and the field's MinValue and
 * MaxValue as integers, and return without saving when the value is out of range. The list helpers
 * loop over the single-item methods, so they run one query or one save per item. Most write
 * methods call SaveChangesAsync themselves, so each call commits on its own.
 */
using AutoMapper;
using Domain.Entities.CustomFields;
using Domain.Models.CustomField;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Domain.Services
{
    public class CustomFieldService : BaseService
    {
        /// <summary>
        /// Passes the context and mapper to BaseService, which supplies the DbContext that every
        /// method here reads and writes.
        /// </summary>
        public CustomFieldService(MelnelixBaseDbContext context, Mapper mapper) : base(context, mapper)
        {
        }

        /// <summary>
        /// Only Text and Number fields are stored; for any other FieldType this method does
        /// nothing and saves nothing.
        /// </summary>
        public async Task Create(ManageFieldModel field, int orgID)
        {

            if (field.FieldType == FieldType.Text || field.FieldType == FieldType.Number)
            {
                CustomField customField = new CustomField();
                customField.OrganizationId = orgID;
                customField.ShortName = field.ShortName;
                customField.Prompt = field.Prompt;
                customField.FieldType = field.FieldType;
                customField.Increment = field.Increment;
                customField.MinValue = field.MinValue;
                customField.MaxValue = field.MaxValue;
                customField.UserEditable = field.UserEditable;
                // CreatedDate comes from the server's local clock, with its offset.
                customField.CreatedDate = DateTimeOffset.Now;
                DbContext.CustomFields.Add(customField);
                // This save makes the database assign the key, which the next line copies into the
                // caller's model so the caller can read the new Id.
                await DbContext.SaveChangesAsync();
                field.Id = customField.Id;
                if (field.FieldType == FieldType.Dropdown)
                {
                    CustomFieldOption option = new CustomFieldOption();
                    ManageFieldOptionModel model = new ManageFieldOptionModel();
                    model.Order = 0;
                    model.Value = "int";
                    model.ManageFieldOptionId = customField.Id;
                    field.Options.Add(model);
                    foreach (ManageFieldOptionModel fieldOption in field.Options)
                    {
                        option.Order = fieldOption.Order;
                        option.Value = fieldOption.Value;
                        option.CustomFieldId = fieldOption.ManageFieldOptionId;
                        DbContext.CustomFieldOptions.Add(option);
                    }
                }
                await DbContext.SaveChangesAsync();
            }
        }

        public async Task<List<ManageFieldModel>> Get(int orgID, CancellationToken ct)
        {
            // Loads every field of the organization in one query; an organization with no fields
            // gives an empty list.
            List<CustomField> fields = await DbContext.CustomFields.Where(x => x.OrganizationId == orgID).ToListAsync();
            List<ManageFieldModel> models = new List<ManageFieldModel>();
            foreach (CustomField field in fields)
            {
                ManageFieldModel model = new ManageFieldModel();
                if (field != null)
                {
                    model.Id = field.Id;
                    model.OrgId = field.OrganizationId;
                    model.ShortName = field.ShortName;
                    model.Increment = field.Increment;
                    model.Prompt = field.Prompt;
                    model.FieldType = field.FieldType;
                    model.MinValue = field.MinValue;
                    model.MaxValue = field.MaxValue;
                    model.CreatedDate = field.CreatedDate;
                    model.UserEditable = field.UserEditable;
                }
                models.Add(model);
            }
            
            return models;
        }

        public async Task<ManageFieldModel> GetCustomField(int id, CancellationToken ct)
        {
            // FindAsync looks up the primary key, checking entities the context already tracks
            // before it queries; with no match, the method returns a model with default values.
            CustomField field = await DbContext.CustomFields.FindAsync(new object[] { id }, ct);
            ManageFieldModel model = new ManageFieldModel();
            if (field != null)
            {
                model.Id = field.Id;
                model.OrgId = field.OrganizationId;
                model.ShortName = field.ShortName;
                model.Increment = field.Increment;
                model.Prompt = field.Prompt;
                model.FieldType = field.FieldType;
                model.MinValue = field.MinValue;
                model.MaxValue = field.MaxValue;
                model.CreatedDate = field.CreatedDate;
                model.UserEditable = field.UserEditable;
            }
            return model;
        }

        /// <summary>
        /// The stored option is linked to its parent through option.ManageFieldOptionId, not
        /// field.Id, so the caller must put the parent field's key there; adding to field.Options
        /// changes only the in-memory model.
        /// </summary>
        public async Task CreateOption(ManageFieldModel field, ManageFieldOptionModel option)
        {
            CustomFieldOption fieldOption = new CustomFieldOption();
            fieldOption.Order = option.Order;
            fieldOption.Value = option.Value;
            fieldOption.CustomFieldId = option.ManageFieldOptionId;
            field.Options.Add(option);
            DbContext.CustomFieldOptions.Add(fieldOption);
            await DbContext.SaveChangesAsync();
        }

        public async Task CreateAnswer(ManageFieldAnswerModel model, CancellationToken ct)
        {
            CustomFieldAnswer answer = new CustomFieldAnswer();
            // If no field has this key, nothing is added, but SaveChangesAsync at the end still
            // runs and commits any other pending changes on the context.
            CustomField? field = await DbContext.CustomFields.FindAsync(model.ManageFieldID);

            if (field != null)
            {
                answer.CustomField = field;
                answer.CustomFieldId = model.ManageFieldID;

                if (field.FieldType == FieldType.Number)
                {
                    // int.Parse throws on text that is not an integer, so a malformed answer or
                    // limit ends the call with an exception. Example: with MinValue "1" and
                    // MaxValue "10", "5" is stored and "11" returns without saving; with both
                    // limits "5", every value is rejected because min must be strictly less than
                    // max.
                    int check = int.Parse(model.Value);
                    int min = int.Parse(field.MinValue);
                    int max = int.Parse(field.MaxValue);

                    if (min < max && check <= max && check >= min)
                    { 
                        answer.Value = model.Value; 
                    }
                    else
                    { 
                        return; 
                    }
                }
                else
                {
                    answer.Value = model.Value;
                }

                // The answer row is keyed by field and person; this method adds a new row and does
                // not look for an existing one.
                answer.PersonId = model.PersonId;
                DbContext.CustomFieldAnswers.Add(answer);
            }
            await DbContext.SaveChangesAsync();
        }
        
        public async Task UpdateOption(ManageFieldModel field, ManageFieldOptionModel fieldOption, CancellationToken ct)
        {
            int optionId = fieldOption.ManageFieldOptionId;
            CustomField? dbField = await DbContext.CustomFields.FindAsync(new object[] { field.Id }, ct);
            if (dbField != null)
            {
                // Options is read from the navigation property as currently loaded, since
                // FindAsync does not include related rows. Only Order is copied; the option's
                // Value stays as it was.
                CustomFieldOption? option = dbField.Options.Where(o => o.Id == optionId).FirstOrDefault();
                if (option != null)
                {
                    option.Order = fieldOption.Order;
                }
            }
            await DbContext.SaveChangesAsync();
        }

        public async Task UpdateAnswer(ManageFieldAnswerModel model, CancellationToken ct)
        {
            // Takes the first answer for this field and person; if none exists, nothing is
            // changed, but the save still runs.
            CustomFieldAnswer? answer = await DbContext.CustomFieldAnswers.Where(x => x.CustomFieldId == model.ManageFieldID).Where(x => x.PersonId == model.PersonId).FirstOrDefaultAsync(ct);

            if (answer != null)
            {
                
                // Loads the parent field explicitly when the navigation property was not
                // populated, because the range check below needs its type and limits.
                if (answer.CustomField == null)
                    answer.CustomField = await DbContext.CustomFields.Where(x => x.Id == answer.CustomFieldId).FirstOrDefaultAsync(ct);

                if (answer.CustomField.FieldType == FieldType.Number)
                {
                    int check = int.Parse(model.Value);
                    int min = int.Parse(answer.CustomField.MinValue);
                    int max = int.Parse(answer.CustomField.MaxValue);

                    // Same rule as CreateAnswer: min must be strictly less than max, and the value
                    // must lie between them inclusive.
                    if (min < max && check <= max && check >= min)
                    {
                        answer.Value = model.Value;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    answer.Value = model.Value;
                }

                // Marking the whole entity Modified makes the save write every column, not only
                // Value.
                DbContext.Entry(answer).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
            }
            await DbContext.SaveChangesAsync();
        }

        public async Task<ManageFieldAnswerModel> GetAnswer(ManageFieldModel model, int personId, CancellationToken ct)
        {
            // With no matching answer, the caller gets an empty answer model rather than null.
            CustomFieldAnswer? answer = await DbContext.CustomFieldAnswers.Where(x => x.CustomFieldId == model.Id).Where(x => x.PersonId == personId).FirstOrDefaultAsync(ct);
            ManageFieldAnswerModel answerModel = new ManageFieldAnswerModel();
            ManageFieldModel manageFieldModel = new ManageFieldModel();
            if (answer != null)
            {
                answerModel.ManageFieldID = answer.CustomFieldId;
                answerModel.PersonId = answer.PersonId;
                answerModel.Value = answer.Value;
                if (answer.CustomField != null)
                {
                    manageFieldModel.Id = answer.CustomField.Id;
                    manageFieldModel.OrgId = answer.CustomField.OrganizationId;
                    manageFieldModel.MinValue = answer.CustomField.MinValue;
                    manageFieldModel.MaxValue = answer.CustomField.MaxValue;
                    manageFieldModel.FieldType = answer.CustomField.FieldType;
                    manageFieldModel.Increment = answer.CustomField.Increment;
                    manageFieldModel.ShortName = answer.CustomField.ShortName;
                    manageFieldModel.Prompt = answer.CustomField.Prompt;
                    manageFieldModel.UserEditable = answer.CustomField.UserEditable;
                }
            }
            return answerModel;
        }

        /// <summary>
        /// Only ShortName and Prompt can be changed; type, limits, increment and UserEditable keep
        /// their stored values.
        /// </summary>
        public async Task UpdateField(ManageFieldModel field, CancellationToken ct)
        {
            CustomField? dbField = await DbContext.CustomFields.FindAsync(new object[] { field.Id }, ct);

            if (dbField != null)
            {
                dbField.ShortName = field.ShortName;
                dbField.Prompt = field.Prompt;
                DbContext.Entry(dbField).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
            }
            await DbContext.SaveChangesAsync();
        }

        public async Task DeleteField(int fieldId)
        {
            CustomField? field = await DbContext.CustomFields.Where(x => x.Id == fieldId).FirstOrDefaultAsync();
            // Answers are loaded before the field is checked, so this query runs even for an
            // unknown fieldId.
            List<CustomFieldAnswer>? answers = await DbContext.CustomFieldAnswers.Where(x => x.CustomFieldId == fieldId).ToListAsync();

            if (field != null)
            {
                if (answers != null)
                {
                    // Answers are removed and saved before the field, so no answer row still
                    // points at the field when the field row is deleted.
                    DbContext.CustomFieldAnswers.RemoveRange(answers);
                    await DbContext.SaveChangesAsync();
                }

                DbContext.CustomFields.Remove(field);
                await DbContext.SaveChangesAsync();
            }
        }

        public async Task DeleteOption(int fieldId, int optionId)
        {
            CustomField? field = await DbContext.CustomFields.Where(x => x.Id == fieldId).FirstOrDefaultAsync();
            if (field != null)
            {
                // First throws InvalidOperationException when no loaded option has this key.
                CustomFieldOption option = field.Options.Where(o => o.Id == optionId).First();
                DbContext.CustomFieldOptions.Remove(option);
                await DbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Returns true only when an answer with this key was found and removed, and false
        /// otherwise.
        /// </summary>
        public async Task<bool> DeleteAnswer(int id, CancellationToken ct)
        {
            CustomFieldAnswer? answer = await DbContext.CustomFieldAnswers.FindAsync(new object[] { id }, ct);
            if (answer != null)
            {
                DbContext.CustomFieldAnswers.Remove(answer);
                await DbContext.SaveChangesAsync();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each model is a dictionary key, so Add throws ArgumentException if the list holds two
        /// keys that compare equal. The method runs one GetAnswer query per model.
        /// </summary>
        public async Task<Dictionary<ManageFieldModel, ManageFieldAnswerModel>> GetAttributeAnswerDict(List<ManageFieldModel> models, int personId, CancellationToken ct)
        {
            Dictionary<ManageFieldModel, ManageFieldAnswerModel> dict = new Dictionary<ManageFieldModel, ManageFieldAnswerModel>();
            foreach (var model in models)
            {
                ManageFieldAnswerModel answer = await GetAnswer(model, personId, ct);
                dict.Add(model, answer);
            }
            return dict;
        }

        /// <summary>
        /// For each answer, GetCustomField runs a separate lookup, so n answers cost n+1 queries;
        /// an answer whose field is missing gets a default field model.
        /// </summary>
        public async Task<List<ManageFieldAnswerModel>> GetPersonAnswer(int personId, CancellationToken ct)
        {
            List<CustomFieldAnswer> answers = await DbContext.CustomFieldAnswers.Where(x => x.PersonId == personId).ToListAsync();
            List<ManageFieldAnswerModel> answerModels = new List<ManageFieldAnswerModel>();
            foreach(CustomFieldAnswer answer in answers)
            {
                ManageFieldAnswerModel fieldAnswerModel = new ManageFieldAnswerModel();
                fieldAnswerModel.PersonId = answer.PersonId;
                fieldAnswerModel.ManageFieldID = answer.CustomFieldId;
                fieldAnswerModel.Value = answer.Value;
                fieldAnswerModel.ManageField = await GetCustomField(answer.CustomFieldId, ct);

                answerModels.Add(fieldAnswerModel);
            }
            return answerModels;
        }

        /// <summary>
        /// Overwrites PersonId on the caller's models, then saves each answer separately. An
        /// out-of-range number is skipped and the loop goes on, but a parse exception stops it and
        /// leaves the answers saved so far in the database.
        /// </summary>
        public async Task CreatePersonAnswer(List<ManageFieldAnswerModel> models, int personId, CancellationToken ct)
        {
            foreach(var model in models) 
            { 
                model.PersonId = personId;
                await CreateAnswer(model, ct);
            }
            
        }
    }
}
