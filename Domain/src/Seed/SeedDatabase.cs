/*
 * Fills empty tables with starting data: respirator makers and models, regions, fit-test protocols
 * with their exercises and region links, a default organization and tenant, roles and organization
 * settings. When debugSeeding is true it also adds random persons, a debug region, two debug
 * protocols and two uploaded-file records. Each block is skipped once the table it guards holds
 * rows, so a second run on a filled database adds nothing. Later blocks reach earlier rows through
 * hard-coded keys such as ManufacturerId 1–3, RegionId 1–6 and ProtocolId 1–18, so the blocks must
 * keep this order. Persons are written before the organization block, which moves every stored
 * person into the new tenant.
 */
using Domain.Entities;
using Domain.Entities.Membership;
using Domain.Entities.Permissions;
using Domain.Entities.UploadedFiles;
using RandomNameGeneratorLibrary;

namespace Domain.Seed;

/// <summary>
/// Has only static members. Seed works on a context it is handed, and the class neither creates nor
/// disposes one.
/// </summary>
public class SeedDatabase
{
    /// <summary>
    /// Number of random persons the debug block creates. It is private and not readonly, but
    /// nothing in this class assigns it, so each debug run that seeds persons adds 20.
    /// </summary>
    private static int NUM_PERSONS = 20; // Debug seed data for # of Persons

    /// <summary>
    /// Runs the blocks in order against context, awaiting the asynchronous saves and blocking on
    /// the synchronous ones. debugSeeding only affects tables that are still empty on that run. For
    /// example, if the first run had the flag false, a later run with true finds Regions and
    /// Protocols already filled and adds no debug region or debug protocols. Persons and uploaded
    /// files still get added if their own tables are empty.
    /// </summary>
    public static async Task Seed(MelnelixBaseDbContext context, bool debugSeeding)
    {
        // Supplies the random first, middle and last names for debug persons. The middle name is
        // drawn from the first-name list, so it reads like a second first name.
        var personNameGenerator = new PersonNameGenerator();
        // Used only for the date-of-birth offset.
        var rnd = new Random();
        // A separate generator used only for ID numbers, so drawing them does not change the
        // birth-date sequence.
        var rnd2 = new Random();
        // Anchor for birth dates: every generated date of birth is this day or earlier, because
        // the offset is subtracted.
        var date = new DateTime(2000, 01, 01);
        // Exclusive upper bound for the day offset. rnd.Next(21915) returns 0 to 21914, so a birth
        // date falls between the anchor and 21914 days before it. The sixty years before the
        // anchor hold 15 leap days, and 60 × 365 + 15 = 21915, so the range covers just under
        // sixty years.
        var daysToAdd = 21915;

        // Third generator, shared by the mask-size pick and the respirator-key pick of each debug
        // person, so those two values are drawn in turn from one sequence.
        var random = new Random();
        // Mask sizes a debug person can receive. The index is random.Next(sizes.Count), which
        // gives 0, 1 or 2, so each of the three sizes can be picked.
        var sizes = new List<string>
        {
            "Small",
            "Medium",
            "Large"
        };

        // Region keys used when protocols are linked to regions. They already hold the values the
        // region block assigns again, so the links get keys 1–6 whether or not that block runs
        // this time. regionDEBUG is 6 even when no DEBUG region exists, but it is only used under
        // debugSeeding.
        int regionUS = 1, regionCA = 2, regionUK = 3, regionJP = 4, regionCN = 5, regionDEBUG = 6;

        #region Seed Manufacturing Information

        // Manufacturers are seeded first because the respirators below refer to them by
        // ManufacturerId 1, 2 and 3, which follow the order of this list.
        if (context.RespiratorManufacturers.Count() == 0)
        {
            // Each name's position in this list (first, second, third) is the key the respirator
            // rows below expect for it.
            var manufacturers = new List<string>()
            {
                "3M",
                "MSA",
                "SCOTT"
            };

            // Adds one manufacturer per name in list order. Nothing reaches the database until the
            // save after the loop.
            foreach (var m in manufacturers)
            {
                var manufacturer = new RespiratorManufacturer
                {
                    Name = m
                };
                context.RespiratorManufacturers.Add(manufacturer);
            }

            // Synchronous save that stores the manufacturers before the respirator block runs,
            // since respirator rows refer to them by key.
            context.SaveChanges();
        }

        // With an empty table, ten respirators are seeded: four added one at a time, then six
        // through one AddRange call, all written by the single save at the end of this block.
        // Debug persons later draw RespiratorId only from 1 to 4.
        if (context.Respirators.Count() == 0)
        {
            //Seed N95 Mask Models

            var newRespirator = new Respirator
            {
                ManufacturerId = 1,
                Model = "8210",
                Style = "Disposable",
                FitFactorPassLevel = 100,
                Description = "3M 8210 DISPOSABLE",
                N95 = true
            };
            // Add only tracks the object. The row is written by the SaveChanges call that closes
            // this block.
            context.Respirators.Add(newRespirator);

            // The variable is reused for each new respirator. The previous object is already
            // tracked by Add, so replacing the reference loses nothing.
            newRespirator = new Respirator()
            {
                ManufacturerId = 2,
                Model = "COMFO II",
                Style = "Half Mask",
                FitFactorPassLevel = 100,
                Description = "MSA COMFO II HALF MASK",
                N95 = false
            };
            context.Respirators.Add(newRespirator);

            // Pass level 500, against 100 for the disposable and half-mask entries. The other
            // full-face entries in the range below also use 500.
            newRespirator = new Respirator()
            {
                ManufacturerId = 2,
                Model = "ULTRA ELITE",
                Style = "FULL FACE",
                FitFactorPassLevel = 500,
                Description = "MSA ULTRA ELITE FULL FACE",
                N95 = false
            };
            context.Respirators.Add(newRespirator);

            // Last of the four single adds. The same model string appears again in the range below
            // with a different style and N95 set to false.
            newRespirator = new Respirator()
            {
                ManufacturerId = 1,
                Model = "1870+",
                Style = "N95 MASK",
                FitFactorPassLevel = 100,
                Description = "3M 1870+ N95 MASK",
                N95 = true
            };
            context.Respirators.Add(newRespirator);


            // Adds the remaining six respirators in one call. The list is built inline and is not
            // kept after this statement.
            context.Respirators.AddRange(
                new List<Respirator>()
                {
                    new()
                    {
                        // ManufacturerId 3 refers to the third name in the manufacturer list. Both
                        // entries with key 3 are full-face entries with pass level 500.
                        ManufacturerId = 3,
                        Model = "Vision C5",
                        Style = "Full Face",
                        FitFactorPassLevel = 500,
                        Description = "SCOTT Vision C5 Full Face",
                        N95 = false
                    },
                    new()
                    {
                        ManufacturerId = 3,
                        Model = "AV 3000",
                        Style = "Full Face",
                        FitFactorPassLevel = 500,
                        Description = "SCOTT AV 3000 Full Face",
                        N95 = false
                    },
                    new()
                    {
                        ManufacturerId = 1,
                        Model = "1870+",
                        Style = "DISPOSABLE",
                        FitFactorPassLevel = 100,
                        Description = "3M 1870+ DISPOSABLE",
                        N95 = false
                    },
                    new()
                    {
                        ManufacturerId = 2,
                        Model = "COMFO II",
                        Style = "HALF FACE",
                        FitFactorPassLevel = 100,
                        Description = "MSA COMFO II HALF FACE",
                        N95 = false
                    },
                    new()
                    {
                        ManufacturerId = 1,
                        Model = "7500",
                        Style = "HALF FACE",
                        FitFactorPassLevel = 100,
                        Description = "3M 7500 HALF FACE",
                        N95 = false
                    },
                    new()
                    {
                        ManufacturerId = 1,
                        Model = "AURA 9205",
                        Style = "N 95",
                        FitFactorPassLevel = 100,
                        Description = "3M AURA 9205 N 95",
                        N95 = false
                    }
                }
            );

            // Writes all ten respirators in one save.
            context.SaveChanges();
        }

        #endregion

        #region Debug Seed Person

        // Debug Seed Person
        //===================
        // Creates a list of persons to seed
        if (debugSeeding)
        {
            // Persons are seeded only in debug mode and only into an empty table. This runs before
            // the organization block, which gives every person stored at that point the default
            // tenant and a membership.
            if (context.Persons.Count() == 0)
            {
                // Builds NUM_PERSONS persons, each with its own random draws. Nothing prevents two
                // persons from sharing a name or an ID number.
                for (var i = 0; i < NUM_PERSONS; i++)
                {
                    // Example: if rnd.Next returns 365, the birth date is 365 days before the
                    // anchor. IdNumber is rnd2.Next(500) as text, so "0" to "499", with no
                    // uniqueness check. MaskSize indexes sizes with 0–2. RespiratorId is
                    // random.Next(4) + 1, so 1 to 4. Every person gets the same company string and
                    // MedicalClearance true.
                    var p = new Person
                    {
                        FirstName = personNameGenerator.GenerateRandomFirstName(),
                        LastName = personNameGenerator.GenerateRandomLastName(),
                        MiddleName = personNameGenerator.GenerateRandomFirstName(),
                        DateOfBirth = date.AddDays(-rnd.Next(daysToAdd)),
                        IdNumber = rnd2.Next(500).ToString(),
                        Company = "Bluebird Clinic",
                        MaskSize = sizes[random.Next(sizes.Count)],
                        RespiratorId = random.Next(4) + 1,
                        MedicalClearance = true
                    };
                    // Tracked only. All the persons are written together by the save after the
                    // loop.
                    context.Persons.Add(p);
                }

                // The persons must be stored here so the organization block further down can load
                // them with ToList and assign them a tenant.
                context.SaveChanges();
            }
        }

        #endregion

        #region Seed Regions

        // Regions are added in a fixed order. The protocol links and the organization settings
        // below refer to them by the keys held in the region variables, 1 to 6.
        if (context.Regions.Count() == 0)
        {
            // ExternalCode is stored as a string rather than a number.
            var region = new Region()
            {
                Name = "United States of America",
                ExternalCode = "840"
            };
            context.Regions.Add(region);

            // Each of these assignments repeats the value the variable has held since its
            // declaration, so the keys used later do not depend on whether this block ran.
            regionUS = 1;
            region = new Region()
            {
                Name = "Canada",
                ExternalCode = "124"
            };
            context.Regions.Add(region);

            regionCA = 2;
            region = new Region()
            {
                Name = "United Kingdom",
                ExternalCode = "826"
            };
            context.Regions.Add(region);

            regionUK = 3;
            region = new Region()
            {
                Name = "Japan",
                ExternalCode = "392"
            };
            context.Regions.Add(region);

            regionJP = 4;
            region = new Region()
            {
                Name = "China",
                ExternalCode = "156"
            };
            context.Regions.Add(region);

            regionCN = 5;
            // The sixth region exists only if debugSeeding was true on the run that filled this
            // table. The debug protocols are linked to it through regionDEBUG.
            if (debugSeeding)
            {
                region = new Region()
                {
                    Name = "DEBUG",
                    ExternalCode = "810"
                };
                context.Regions.Add(region);

                regionDEBUG = 6;
            }

            // Saves the regions before the protocol block, so their rows exist when the
            // protocol-region links refer to them by key.
            await context.SaveChangesAsync();
        }

        #endregion

        #region Seed Protocols

        // With no protocols stored, adds sixteen standard protocols, plus two debug ones under the
        // flag, saves them, then links each to a region by hard-coded ProtocolId. Every standard
        // protocol here uses AmbientSample 5 and MaskPurge 11. AmbientPurge is 4 for the Normal
        // algorithm and 7 for TwoAmbientSamples. The debug protocols use their own smaller values.
        if (context.Protocols.Count() == 0)
        {
            // Protocol 1: Normal algorithm, TestingPeriod 12, EndOnExerciseFail false, and seven
            // exercises with MaskSample 10 each.
            var p = new Protocol
            {
                Name = "ANSI/AIHA Z80.10-2001",
                AmbientPurge = 4,
                AmbientSample = 5,
                MaskPurge = 11,
                TestingPeriod = 12,
                EndOnExerciseFail = false,
                Algorithm = ProtocolAlgorithm.Normal,
                Exercises = new List<ProtocolExercise>
                {
                    new()
                    {
                        // Exercises are nested in the protocol, so adding the protocol also tracks
                        // them and they are saved in the same call. Exclude is false on every
                        // exercise in this file.
                        Name = "Normal Breathing",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Deep Breathing",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Head side to side",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Head up and down",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Talk out loud",
                        Description = "Read the following text for the duration of the exercise\r\n\r\nWhen the sunlight strikes raindrops in the air, they act as a prism and form a rainbow. \r\n\r\nThe rainbow is a division of white light into many beautiful colors. These take the shape of a long round arch, with its path high above, and its two ends apparently beyond the horizon. There is, according to legend, a boiling pot of gold at one end. \r\n\r\nPeople look, but no one ever finds it. When a man looks for something beyond his reach, his friends say he is looking for the pot of gold at the end of the rainbow.",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Bending over",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Normal breathing",
                        MaskSample = 10,
                        Exclude = false
                    }
                }
            };
            // Tracked only. All protocols are saved together after the debug block.
            context.Protocols.Add(p);

            // Protocol 2: the same timings and exercise names as protocol 1, with MaskSample
            // raised from 10 to 40 on each exercise.
            p = new Protocol
            {
                Name = "ANSI/AIHA Z80.10-2001(N95)",
                AmbientPurge = 4,
                AmbientSample = 5,
                MaskPurge = 11,
                TestingPeriod = 12,
                EndOnExerciseFail = false,
                Algorithm = ProtocolAlgorithm.Normal,
                Exercises = new List<ProtocolExercise>
                {
                    new()
                    {
                        // MaskSample is 40 here and on each of the other six exercises of this
                        // protocol.
                        Name = "Normal Breathing",
                        MaskSample = 40,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Deep Breathing",
                        MaskSample = 40,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Head side to side",
                        MaskSample = 40,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Head up and down",
                        MaskSample = 40,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Talk out loud",
                        Description = "Read the following text for the duration of the exercise\r\n\r\nWhen the sunlight strikes raindrops in the air, they act as a prism and form a rainbow. \r\n\r\nThe rainbow is a division of white light into many beautiful colors. These take the shape of a long round arch, with its path high above, and its two ends apparently beyond the horizon. There is, according to legend, a boiling pot of gold at one end. \r\n\r\nPeople look, but no one ever finds it. When a man looks for something beyond his reach, his friends say he is looking for the pot of gold at the end of the rainbow.",
                        MaskSample = 40,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Bending over",
                        MaskSample = 40,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Normal breathing",
                        MaskSample = 40,
                        Exclude = false
                    }
                }
            };
            // The links below expect this protocol, the second one added, to receive key 2.
            context.Protocols.Add(p);

            // Protocol 3: seven exercises at MaskSample 10. Protocols 3 to 6 share their first six
            // exercise names, with one name in lower case in protocol 4, and differ in the
            // seventh.
            p = new Protocol
            {
                Name = "ANSI/AIHA Z88.10-2010(A)",
                AmbientPurge = 4,
                AmbientSample = 5,
                MaskPurge = 11,
                TestingPeriod = 12,
                EndOnExerciseFail = false,
                Algorithm = ProtocolAlgorithm.Normal,
                Exercises = new List<ProtocolExercise>
                {
                    new()
                    {
                        // In protocols 3 to 6 talking comes sixth, after bending over, whereas
                        // protocols 1 and 2 put talking fifth.
                        Name = "Normal Breathing",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Deep Breathing",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Head Side to Side",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Head Up and Down",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Bending Over",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Talking",
                        Description = "Read the following text for the duration of the exercise\r\n\r\nWhen the sunlight strikes raindrops in the air, they act as a prism and form a rainbow. \r\n\r\nThe rainbow is a division of white light into many beautiful colors. These take the shape of a long round arch, with its path high above, and its two ends apparently beyond the horizon. There is, according to legend, a boiling pot of gold at one end. \r\n\r\nPeople look, but no one ever finds it. When a man looks for something beyond his reach, his friends say he is looking for the pot of gold at the end of the rainbow.",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Jog in Place",
                        MaskSample = 10,
                        Exclude = false
                    }
                }
            };
            // Key 3 is linked to regionUS below.
            context.Protocols.Add(p);

            // Protocol 4: like protocol 3, but its seventh exercise is stepping.
            p = new Protocol
            {
                Name = "ANSI/AIHA Z88.10-2010(B)",
                AmbientPurge = 4,
                AmbientSample = 5,
                MaskPurge = 11,
                TestingPeriod = 12,
                EndOnExerciseFail = false,
                Algorithm = ProtocolAlgorithm.Normal,
                Exercises = new List<ProtocolExercise>
                {
                    new()
                    {
                        // Exercise names are free text. Letter case varies between protocols, for
                        // example "Head side to side" here against "Head Side to Side" in protocol
                        // 3, so a lookup by name must not assume one spelling.
                        Name = "Normal Breathing",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Deep Breathing",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Head side to side",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Head Up and Down",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Bending Over",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Talking",
                        Description = "Read the following text for the duration of the exercise\r\n\r\nWhen the sunlight strikes raindrops in the air, they act as a prism and form a rainbow. \r\n\r\nThe rainbow is a division of white light into many beautiful colors. These take the shape of a long round arch, with its path high above, and its two ends apparently beyond the horizon. There is, according to legend, a boiling pot of gold at one end. \r\n\r\nPeople look, but no one ever finds it. When a man looks for something beyond his reach, his friends say he is looking for the pot of gold at the end of the rainbow.",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Stepping",
                        MaskSample = 10,
                        Exclude = false
                    }
                }
            };
            context.Protocols.Add(p);

            // Protocol 5: like protocol 3, but its seventh exercise combines grimace and normal
            // breathing in a single entry.
            p = new Protocol
            {
                Name = "ANSI/AIHA Z88.10-2010(C)",
                AmbientPurge = 4,
                AmbientSample = 5,
                MaskPurge = 11,
                TestingPeriod = 12,
                EndOnExerciseFail = false,
                Algorithm = ProtocolAlgorithm.Normal,
                Exercises = new List<ProtocolExercise>
                {
                    new()
                    {
                        // Same first six exercises and MaskSample 10 as protocols 3 and 4.
                        Name = "Normal Breathing",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Deep Breathing",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Head Side to Side",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Head Up and Down",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Bending Over",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Talking",
                        Description = "Read the following text for the duration of the exercise\r\n\r\nWhen the sunlight strikes raindrops in the air, they act as a prism and form a rainbow. \r\n\r\nThe rainbow is a division of white light into many beautiful colors. These take the shape of a long round arch, with its path high above, and its two ends apparently beyond the horizon. There is, according to legend, a boiling pot of gold at one end. \r\n\r\nPeople look, but no one ever finds it. When a man looks for something beyond his reach, his friends say he is looking for the pot of gold at the end of the rainbow.",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Grimace and Normal Breathing",
                        MaskSample = 10,
                        Exclude = false
                    }
                }
            };
            context.Protocols.Add(p);

            // Protocol 6: the seventh exercise is a vigorous head shake. This is the last of the
            // first six protocols linked to regionUS; the next two are linked to regionCA.
            p = new Protocol
            {
                Name = "ANSI/AIHA Z88.10-2010(D)",
                AmbientPurge = 4,
                AmbientSample = 5,
                MaskPurge = 11,
                TestingPeriod = 12,
                EndOnExerciseFail = false,
                Algorithm = ProtocolAlgorithm.Normal,
                Exercises = new List<ProtocolExercise>
                {
                    new()
                    {
                        // Again MaskSample 10 on each of the seven exercises.
                        Name = "Normal Breathing",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Deep Breathing",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Head Side to Side",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Head Up and Down",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Bending Over",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Talking",
                        Description = "Read the following text for the duration of the exercise\r\n\r\nWhen the sunlight strikes raindrops in the air, they act as a prism and form a rainbow. \r\n\r\nThe rainbow is a division of white light into many beautiful colors. These take the shape of a long round arch, with its path high above, and its two ends apparently beyond the horizon. There is, according to legend, a boiling pot of gold at one end. \r\n\r\nPeople look, but no one ever finds it. When a man looks for something beyond his reach, his friends say he is looking for the pot of gold at the end of the rainbow.",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Vigorous Head Shake",
                        MaskSample = 10,
                        Exclude = false
                    }
                }
            };
            context.Protocols.Add(p);

            // Protocol 7: TestingPeriod 24 instead of 12, otherwise the Normal algorithm with
            // seven exercises at MaskSample 10. It is linked to regionCA.
            p = new Protocol
            {
                Name = "CSA Z94.4-2018",
                AmbientPurge = 4,
                AmbientSample = 5,
                MaskPurge = 11,
                TestingPeriod = 24,
                EndOnExerciseFail = false,
                Algorithm = ProtocolAlgorithm.Normal,
                Exercises = new List<ProtocolExercise>
                {
                    new()
                    {
                        // The head exercises here are named with a leading verb ("Turn", "Nod").
                        // The debug protocols reuse these same names.
                        Name = "Normal Breathing",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Deep Breathing",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Turn Head Side to Side",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Nod Head Up and Down",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Talk Out Loud",
                        Description = "Read the following text for the duration of the exercise\r\n\r\nWhen the sunlight strikes raindrops in the air, they act as a prism and form a rainbow. \r\n\r\nThe rainbow is a division of white light into many beautiful colors. These take the shape of a long round arch, with its path high above, and its two ends apparently beyond the horizon. There is, according to legend, a boiling pot of gold at one end. \r\n\r\nPeople look, but no one ever finds it. When a man looks for something beyond his reach, his friends say he is looking for the pot of gold at the end of the rainbow.",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Bending Over",
                        MaskSample = 10,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Normal Breathing",
                        MaskSample = 10,
                        Exclude = false
                    }
                }
            };
            context.Protocols.Add(p);

            // Protocol 8: protocol 7 with MaskSample 40 on each exercise. It also uses
            // TestingPeriod 24 and is linked to regionCA.
            p = new Protocol
            {
                Name = "CSA Z94.4-2018(N95)",
                AmbientPurge = 4,
                AmbientSample = 5,
                MaskPurge = 11,
                TestingPeriod = 24,
                EndOnExerciseFail = false,
                Algorithm = ProtocolAlgorithm.Normal,
                Exercises = new List<ProtocolExercise>
                {
                    new()
                    {
                        // Forty on each of the seven exercises, as in protocol 2.
                        Name = "Normal Breathing",
                        MaskSample = 40,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Deep Breathing",
                        MaskSample = 40,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Turn Head Side to Side",
                        MaskSample = 40,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Nod Head Up and Down",
                        MaskSample = 40,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Talk Out Loud",
                        Description = "Read the following text for the duration of the exercise\r\n\r\nWhen the sunlight strikes raindrops in the air, they act as a prism and form a rainbow. \r\n\r\nThe rainbow is a division of white light into many beautiful colors. These take the shape of a long round arch, with its path high above, and its two ends apparently beyond the horizon. There is, according to legend, a boiling pot of gold at one end. \r\n\r\nPeople look, but no one ever finds it. When a man looks for something beyond his reach, his friends say he is looking for the pot of gold at the end of the rainbow.",
                        MaskSample = 40,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Bending Over",
                        MaskSample = 40,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Normal Breathing",
                        MaskSample = 40,
                        Exclude = false
                    }
                }
            };
            context.Protocols.Add(p);

            // Protocol 9: the only protocol in this file with EndOnExerciseFail true. Each of its
            // seven exercises uses MaskSample 60, and it is linked to regionUK.
            p = new Protocol
            {
                Name = "INDG 479",
                AmbientPurge = 4,
                AmbientSample = 5,
                MaskPurge = 11,
                TestingPeriod = 12,
                EndOnExerciseFail = true,
                Algorithm = ProtocolAlgorithm.Normal,
                Exercises = new List<ProtocolExercise>
                {
                    new()
                    {
                        // MaskSample 60 is shared by all seven exercises of this protocol.
                        Name = "Normal Breathing",
                        MaskSample = 60,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Deep Breathing",
                        MaskSample = 60,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Head Side to Side",
                        MaskSample = 60,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Head Up and Down",
                        MaskSample = 60,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Talk Out Loud",
                        Description = "Read the following text for the duration of the exercise\r\n\r\nWhen the sunlight strikes raindrops in the air, they act as a prism and form a rainbow. \r\n\r\nThe rainbow is a division of white light into many beautiful colors. These take the shape of a long round arch, with its path high above, and its two ends apparently beyond the horizon. There is, according to legend, a boiling pot of gold at one end. \r\n\r\nPeople look, but no one ever finds it. When a man looks for something beyond his reach, his friends say he is looking for the pot of gold at the end of the rainbow.",
                        MaskSample = 60,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Bending Over",
                        MaskSample = 60,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Normal Breathing",
                        MaskSample = 60,
                        Exclude = false
                    }
                }
            };

            context.Protocols.Add(p);

            // Protocol 10: the TwoAmbientSamples algorithm with AmbientPurge 7 and only four
            // exercises at MaskSample 30, starting with bending over. It is linked to regionUS.
            p = new Protocol
            {
                Name = "OSHA Fast Full/Half 2019",
                AmbientPurge = 7,
                AmbientSample = 5,
                MaskPurge = 11,
                TestingPeriod = 12,
                EndOnExerciseFail = false,
                Algorithm = ProtocolAlgorithm.TwoAmbientSamples,
                Exercises = new List<ProtocolExercise>
                {
                    new()
                    {
                        // Protocols 10 and 11 list the same four exercises except the second,
                        // which is jogging here and talking in protocol 11.
                        Name = "Bending Over",
                        MaskSample = 30,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Jogging in Place",
                        MaskSample = 30,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Head Side to Side",
                        MaskSample = 30,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Head Up and Down",
                        MaskSample = 30,
                        Exclude = false
                    }
                }
            };
            context.Protocols.Add(p);

            // Protocol 11: the counterpart of protocol 10 with talking in place of jogging, and
            // the same purge, sample and period values.
            p = new Protocol
            {
                Name = "OSHA Fast FFP 2019",
                AmbientPurge = 7,
                AmbientSample = 5,
                MaskPurge = 11,
                TestingPeriod = 12,
                EndOnExerciseFail = false,
                Algorithm = ProtocolAlgorithm.TwoAmbientSamples,
                Exercises = new List<ProtocolExercise>
                {
                    new()
                    {
                        // Bending over leads the list here too, as in protocol 10.
                        Name = "Bending Over",
                        MaskSample = 30,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Talking",
                        Description = "Read the following text for the duration of the exercise\r\n\r\nWhen the sunlight strikes raindrops in the air, they act as a prism and form a rainbow. \r\n\r\nThe rainbow is a division of white light into many beautiful colors. These take the shape of a long round arch, with its path high above, and its two ends apparently beyond the horizon. There is, according to legend, a boiling pot of gold at one end. \r\n\r\nPeople look, but no one ever finds it. When a man looks for something beyond his reach, his friends say he is looking for the pot of gold at the end of the rainbow.",
                        MaskSample = 30,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Head Side to Side",
                        MaskSample = 30,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Head Up and Down",
                        MaskSample = 30,
                        Exclude = false
                    }
                }
            };
            context.Protocols.Add(p);

            // Protocol 12: eight exercises, the most of any protocol here. The grimace exercise
            // uses MaskSample 15 while the other seven use 40. It is linked to regionUS.
            p = new Protocol
            {
                Name = "OSHA 29CFR1910.134",
                AmbientPurge = 4,
                AmbientSample = 5,
                MaskPurge = 11,
                TestingPeriod = 12,
                EndOnExerciseFail = false,
                Algorithm = ProtocolAlgorithm.Normal,
                Exercises = new List<ProtocolExercise>
                {
                    new()
                    {
                        // MaskSample 40 applies to every exercise of this protocol except the
                        // grimace.
                        Name = "Normal Breathing",
                        MaskSample = 40,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Deep Breathing",
                        MaskSample = 40,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Head Side to Side",
                        MaskSample = 40,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Head Up and Down",
                        MaskSample = 40,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Talking",
                        Description = "Read the following text for the duration of the exercise\r\n\r\nWhen the sunlight strikes raindrops in the air, they act as a prism and form a rainbow. \r\n\r\nThe rainbow is a division of white light into many beautiful colors. These take the shape of a long round arch, with its path high above, and its two ends apparently beyond the horizon. There is, according to legend, a boiling pot of gold at one end. \r\n\r\nPeople look, but no one ever finds it. When a man looks for something beyond his reach, his friends say he is looking for the pot of gold at the end of the rainbow.",
                        MaskSample = 40,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Grimace",
                        MaskSample = 15,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Bending Over",
                        MaskSample = 40,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "Normal Breathing",
                        MaskSample = 40,
                        Exclude = false
                    }
                }
            };
            context.Protocols.Add(p);

            // Protocol 13: the same algorithm, timings and exercise order as protocol 10, with
            // names in upper case. It is linked to regionJP.
            p = new Protocol
            {
                Name = "JIS T 8150:2021 Fast Full/Half",
                AmbientPurge = 7,
                AmbientSample = 5,
                MaskPurge = 11,
                TestingPeriod = 12,
                EndOnExerciseFail = false,
                Algorithm = ProtocolAlgorithm.TwoAmbientSamples,
                Exercises = new List<ProtocolExercise>
                {
                    new()
                    {
                        // Upper-case names are stored as given, so they differ from the mixed-case
                        // names of the other protocols.
                        Name = "BENDING OVER",
                        MaskSample = 30,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "JOGGING IN PLACE",
                        MaskSample = 30,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "HEAD SIDE TO SIDE",
                        MaskSample = 30,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "HEAD UP AND DOWN",
                        MaskSample = 30,
                        Exclude = false
                    }
                }
            };

            context.Protocols.Add(p);

            // Protocol 14: mirrors protocol 11 in upper case. Its talking exercise has no
            // Description, so no reading text is stored for it.
            p = new Protocol
            {
                Name = "JIS T 8150:2021 Fast FFP",
                AmbientPurge = 7,
                AmbientSample = 5,
                MaskPurge = 11,
                TestingPeriod = 12,
                EndOnExerciseFail = false,
                Algorithm = ProtocolAlgorithm.TwoAmbientSamples,
                Exercises = new List<ProtocolExercise>
                {
                    new()
                    {
                        // Four exercises at MaskSample 30, as in protocols 10, 11 and 13.
                        Name = "BENDING OVER",
                        MaskSample = 30,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "TALKING",
                        MaskSample = 30,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "HEAD SIDE TO SIDE",
                        MaskSample = 30,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "HEAD UP AND DOWN",
                        MaskSample = 30,
                        Exclude = false
                    }
                }
            };

            context.Protocols.Add(p);

            // Protocol 15: Normal algorithm with seven upper-case exercises at MaskSample 60. Its
            // talking exercise also has no Description. It is linked to regionJP.
            p = new Protocol
            {
                Name = "JIS T 8150:2021 Standard",
                AmbientPurge = 4,
                AmbientSample = 5,
                MaskPurge = 11,
                TestingPeriod = 12,
                EndOnExerciseFail = false,
                Algorithm = ProtocolAlgorithm.Normal,
                Exercises = new List<ProtocolExercise>
                {
                    new()
                    {
                        // The list starts and ends with normal breathing, like protocols 1, 2, 7,
                        // 8 and 9.
                        Name = "NORMAL BREATHING",
                        MaskSample = 60,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "DEEP BREATHING",
                        MaskSample = 60,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "HEAD SIDE TO SIDE",
                        MaskSample = 60,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "HEAD UP AND DOWN",
                        MaskSample = 60,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "TALKING",
                        MaskSample = 60,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "BENDING OVER",
                        MaskSample = 60,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "NORMAL BREATHING",
                        MaskSample = 60,
                        Exclude = false
                    }
                }
            };

            context.Protocols.Add(p);

            // Protocol 16, the last standard one: six exercises at MaskSample 60 with no
            // bending-over step, linked to regionCN. The slash in its name is a full-width
            // character, not an ASCII "/", so searching for the name with an ASCII slash will not
            // match.
            p = new Protocol
            {
                Name = "GB／T2428-1998",
                AmbientPurge = 4,
                AmbientSample = 5,
                MaskPurge = 11,
                TestingPeriod = 12,
                EndOnExerciseFail = false,
                Algorithm = ProtocolAlgorithm.Normal,
                Exercises = new List<ProtocolExercise>
                {
                    new()
                    {
                        // Normal breathing appears both first and last, so the six entries hold
                        // five distinct names.
                        Name = "NORMAL BREATHING",
                        MaskSample = 60,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "DEEP BREATHING",
                        MaskSample = 60,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "HEAD SIDE TO SIDE",
                        MaskSample = 60,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "HEAD UP AND DOWN",
                        MaskSample = 60,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "TALKING",
                        MaskSample = 60,
                        Exclude = false
                    },
                    new()
                    {
                        Name = "NORMAL BREATHING",
                        MaskSample = 60,
                        Exclude = false
                    }
                }
            };
            // Sixteenth protocol. The debug protocols added next take keys 17 and 18.
            context.Protocols.Add(p);

            //Debug Seeding...
            if (debugSeeding)
            {
                // First debug protocol: Normal algorithm with purge and sample values of 1,
                // TestingPeriod 24, and MaskSample 2 on its first five exercises. The last two
                // exercises use 10.
                var protocolNormal = new Protocol
                {
                    Name = "DEBUG - FAST - NORMAL",
                    AmbientPurge = 1,
                    AmbientSample = 1,
                    MaskPurge = 1,
                    TestingPeriod = 24,
                    EndOnExerciseFail = false,
                    Algorithm = ProtocolAlgorithm.Normal,
                    Exercises = new List<ProtocolExercise>
                    {
                        new()
                        {
                            // Description text is attached only to the talking exercise, and the
                            // same reading text is repeated in each protocol that includes it.
                            Name = "Normal Breathing",
                            MaskSample = 2,
                            Exclude = false
                        },
                        new()
                        {
                            Name = "Deep Breathing",
                            MaskSample = 2,
                            Exclude = false
                        },
                        new()
                        {
                            Name = "Turn Head Side to Side",
                            MaskSample = 2,
                            Exclude = false
                        },
                        new()
                        {
                            Name = "Nod Head Up and Down",
                            MaskSample = 2,
                            Exclude = false
                        },
                        new()
                        {
                            Name = "Talk Out Loud",
                            Description = "Read the following text for the duration of the exercise\r\n\r\nWhen the sunlight strikes raindrops in the air, they act as a prism and form a rainbow. \r\n\r\nThe rainbow is a division of white light into many beautiful colors. These take the shape of a long round arch, with its path high above, and its two ends apparently beyond the horizon. There is, according to legend, a boiling pot of gold at one end. \r\n\r\nPeople look, but no one ever finds it. When a man looks for something beyond his reach, his friends say he is looking for the pot of gold at the end of the rainbow.",
                            MaskSample = 2,
                            Exclude = false
                        },
                        new()
                        {
                            Name = "Bending Over",
                            MaskSample = 10,
                            Exclude = false
                        },
                        new()
                        {
                            Name = "Normal Breathing",
                            MaskSample = 10,
                            Exclude = false
                        }
                    }
                };

                // Second debug protocol: the TwoAmbientSamples algorithm with purge and sample
                // values of 3 and MaskSample 2 on all seven exercises.
                var protocolTwoAmbient = new Protocol
                {
                    Name = "DEBUG - FAST - Two Ambient",
                    AmbientPurge = 3,
                    AmbientSample = 3,
                    MaskPurge = 3,
                    TestingPeriod = 24,
                    EndOnExerciseFail = false,
                    Algorithm = ProtocolAlgorithm.TwoAmbientSamples,
                    Exercises = new List<ProtocolExercise>
                    {
                        new()
                        {
                            // Same seven exercise names as the first debug protocol, so the two
                            // debug protocols differ only in algorithm and timing values.
                            Name = "Normal Breathing",
                            MaskSample = 2,
                            Exclude = false
                        },
                        new()
                        {
                            Name = "Deep Breathing",
                            MaskSample = 2,
                            Exclude = false
                        },
                        new()
                        {
                            Name = "Turn Head Side to Side",
                            MaskSample = 2,
                            Exclude = false
                        },
                        new()
                        {
                            Name = "Nod Head Up and Down",
                            MaskSample = 2,
                            Exclude = false
                        },
                        new()
                        {
                            Name = "Talk Out Loud",
                            Description = "Read the following text for the duration of the exercise\r\n\r\nWhen the sunlight strikes raindrops in the air, they act as a prism and form a rainbow. \r\n\r\nThe rainbow is a division of white light into many beautiful colors. These take the shape of a long round arch, with its path high above, and its two ends apparently beyond the horizon. There is, according to legend, a boiling pot of gold at one end. \r\n\r\nPeople look, but no one ever finds it. When a man looks for something beyond his reach, his friends say he is looking for the pot of gold at the end of the rainbow.",
                            MaskSample = 2,
                            Exclude = false
                        },
                        new()
                        {
                            Name = "Bending Over",
                            MaskSample = 2,
                            Exclude = false
                        },
                        new()
                        {
                            Name = "Normal Breathing",
                            MaskSample = 2,
                            Exclude = false
                        }
                    }
                };

                // Added after all sixteen standard protocols. In add order, the normal debug
                // protocol is 17 and the two-ambient one is 18, which are the keys the debug links
                // below use.
                context.Protocols.Add(protocolNormal);
                context.Protocols.Add(protocolTwoAmbient);
            }

            // The protocols and their exercises are saved before any link row is added, because
            // the links refer to protocols by raw key rather than by object.
            await context.SaveChangesAsync();

            //Seed Protocol Regions
            context.ProtocolRegions.Add(new ProtocolRegion { ProtocolId = 1, RegionId = regionUS });
            // Links by raw key: protocols 1–6 and 10–12 go to regionUS, 7–8 to regionCA, 9 to
            // regionUK, 13–15 to regionJP and 16 to regionCN. Inserting or reordering a protocol
            // above shifts these keys, so this list has to change with it.
            context.ProtocolRegions.Add(new ProtocolRegion { ProtocolId = 2, RegionId = regionUS });
            context.ProtocolRegions.Add(new ProtocolRegion { ProtocolId = 3, RegionId = regionUS });
            context.ProtocolRegions.Add(new ProtocolRegion { ProtocolId = 4, RegionId = regionUS });
            context.ProtocolRegions.Add(new ProtocolRegion { ProtocolId = 5, RegionId = regionUS });
            context.ProtocolRegions.Add(new ProtocolRegion { ProtocolId = 6, RegionId = regionUS });
            // Protocols 7 and 8, the pair with TestingPeriod 24, are the ones linked to regionCA.
            context.ProtocolRegions.Add(new ProtocolRegion { ProtocolId = 7, RegionId = regionCA });
            context.ProtocolRegions.Add(new ProtocolRegion { ProtocolId = 8, RegionId = regionCA });
            context.ProtocolRegions.Add(new ProtocolRegion { ProtocolId = 9, RegionId = regionUK });
            // Protocols 10 to 12 return to regionUS after the regionCA and regionUK links.
            context.ProtocolRegions.Add(new ProtocolRegion { ProtocolId = 10, RegionId = regionUS });
            context.ProtocolRegions.Add(new ProtocolRegion { ProtocolId = 11, RegionId = regionUS });
            context.ProtocolRegions.Add(new ProtocolRegion { ProtocolId = 12, RegionId = regionUS });
            // Protocols 13 to 15 are the upper-case ones, all linked to regionJP.
            context.ProtocolRegions.Add(new ProtocolRegion { ProtocolId = 13, RegionId = regionJP });
            context.ProtocolRegions.Add(new ProtocolRegion { ProtocolId = 14, RegionId = regionJP });
            context.ProtocolRegions.Add(new ProtocolRegion { ProtocolId = 15, RegionId = regionJP });
            context.ProtocolRegions.Add(new ProtocolRegion { ProtocolId = 16, RegionId = regionCN });

            // Under the same flag that added the debug protocols in this block, so keys 17 and 18
            // are linked only when those protocols were created.
            if (debugSeeding)
            {
                // Both debug protocols go to the DEBUG region, key 6.
                context.ProtocolRegions.Add(new ProtocolRegion { ProtocolId = 17, RegionId = regionDEBUG });
                context.ProtocolRegions.Add(new ProtocolRegion { ProtocolId = 18, RegionId = regionDEBUG });
            }

            // Link rows are created only inside the protocol block, so they are written once, on
            // the same run as the protocols.
            await context.SaveChangesAsync();
        }

        #endregion

        #region Seed Org and Tenant

        // Runs only when both organizations and tenants are empty. It creates one organization,
        // one tenant pointing at it, and a membership for every person stored at this point.
        if (context.Organizations.Count() == 0 &&
            context.Tenants.Count() == 0)
        {
            // create our default organization
            var org = new Organization
            {
                Name = "Default Organization",
                OrgKey = "DEFAULT_ORG",
                Location = ""
            };
            // The organization is saved on its own first, so it has a stored row and key before
            // the tenant refers to it and before org.Id is used for memberships.
            context.Organizations.Add(org);
            await context.SaveChangesAsync();

            // create our default tenant
            var tenant = new Tenant
            {
                TenantId = "Default Tenant",
                TopLevelOrg = org
            };
            // The tenant holds the organization object as TopLevelOrg, linking the two in the
            // tenant-to-organization direction.
            context.Tenants.Add(tenant);
            // Saved here because tenant.Id is copied into the organization and into each person in
            // the next steps, and it is only read after this save.
            await context.SaveChangesAsync();

            // set the top level tenant org's tenant Id to the created tenant
            org._tenantId = tenant.Id;
            // Sets the link in the other direction, from the organization to its tenant. The
            // organization row already exists, so this save updates it.
            await context.SaveChangesAsync();

            // update all seeded users to be in this tenant's default org
            var persons = context.Persons.ToList();
            // Loads every stored person, including any debug persons seeded above. With none, the
            // loop does nothing and the following save writes nothing new.
            foreach (var person in persons)
            {
                // The loaded person is tracked, so this change is written by the save after the
                // loop.
                person._tenantId = tenant.Id;

                // and add them to the person context so they belong to the top level organization
                var personContext = new PersonContext
                {
                    ContextType = PersonContextType.Membership,
                    PersonId = person.Id,
                    OrganizationId = org.Id
                };
                // One Membership context per person ties that person to the default organization
                // through PersonId and OrganizationId. Both keys are known because both rows were
                // saved earlier.
                context.PersonContexts.Add(personContext);
            }
            // A single save writes both the tenant changes on the persons and the new memberships.
            await context.SaveChangesAsync();
        }

        #endregion

        #region Debug Seed File Uploads

        // Debug Files
        //=======================
        if (debugSeeding)
        {
            // Two file records are added, only in debug mode and only into an empty table. Only
            // database rows are created here; no file content is written.
            if (context.UploadedFiles.Count() == 0)
            {
                // Path repeats the file name, and SizeInKb is the literal value given here, not a
                // measured size.
                var testUpload = new UploadedFile
                {
                    OriginalFileName = "Test-File.png",
                    FileType = "image/png",
                    Path = "Test-File.png",
                    SizeInKb = 7194
                };

                // Second record with the same file type and a much smaller stated size.
                var testUpload2 = new UploadedFile
                {
                    OriginalFileName = "Test-File2.png",
                    FileType = "image/png",
                    Path = "Test-File2.png",
                    SizeInKb = 50
                };

                // Both records are tracked and then written together by the save below.
                context.UploadedFiles.Add(testUpload);
                context.UploadedFiles.Add(testUpload2);
                // Synchronous save, like the manufacturer, respirator, person and file blocks.
                context.SaveChanges();
            }
        }

        #endregion

        #region Seed AuthRoles

        // Adds one role for each RoleType used here (User, Operator, Admin, Superuser, Developer)
        // and saves them in one call.
        if (context.Roles.Count() == 0)
        {
            // RoleName repeats the RoleType name as text.
            var userRole = new Role
            {
                RoleType = RoleType.User,
                RoleName = "User"
            };
            context.Roles.Add(userRole);

            var operatorRole = new Role
            {
                RoleType = RoleType.Operator,
                RoleName = "Operator"
            };
            context.Roles.Add(operatorRole);

            var adminRole = new Role
            {
                RoleType = RoleType.Admin,
                RoleName = "Admin"
            };
            context.Roles.Add(adminRole);

            var superUserRole = new Role
            {
                RoleType = RoleType.Superuser,
                RoleName = "Superuser"
            };
            context.Roles.Add(superUserRole);

            var developerRole = new Role
            {
                RoleType = RoleType.Developer,
                RoleName = "Developer"
            };
            context.Roles.Add(developerRole);

            // Writes the five roles together.
            await context.SaveChangesAsync();
        }


        // Runs when any organization exists and no settings do, even if the organization was not
        // created on this run. All three rows target OrganizationId 1.
        if (context.Organizations.Any() && context.OrganizationSettings.Count() == 0)
        {
            // Each settings row sets a single value. This one holds the region, key 1, which is
            // the first region added above.
            var regionSetting = new OrganizationSettings
            {
                OrganizationId = 1,
                RegionId = 1
            };
            context.OrganizationSettings.Add(regionSetting);

            // Protocol key 1 is the first protocol added in the protocol block.
            var protocolSetting = new OrganizationSettings
            {
                OrganizationId = 1,
                ProtocolId = 1
            };
            context.OrganizationSettings.Add(protocolSetting);

            // Respirator key 1 is meant to be the first respirator added one at a time above.
            var respiratorSetting = new OrganizationSettings
            {
                OrganizationId = 1,
                RespiratorId = 1
            };
            context.OrganizationSettings.Add(respiratorSetting);

            // Final save of the method, writing the three settings rows together.
            await context.SaveChangesAsync();
        }

        #endregion
    }
}
