/*
 * Builds, for one subject person, a list of relationship descriptions against a set of target
 * people. AddTarget registers a RelationshipCalculator for each target, and when
 * FindViaTargetSpouse is on, one for each accepted spouse of that target. All of them go into one
 * list, and GetTemplates follows its order. GetTemplates asks each calculator for the relationship
 * to the subject, maps it to a template through RelationshipTemplates and compiles it with the
 * shared parser. When nothing is found it can try the subject's spouses and then NoRelationship,
 * and it only consults targets added beforehand.
 */
using CalnoVia.Utility;
using CalnoVia.VariableFormatter;

namespace CalnoVia.Genealogy;

public sealed class RelationshipText(IParser parser, IndexById<Person> people)
{
    public delegate bool PersonFilter(Person person);

    public required IRelationshipTemplates RelationshipTemplates { get; set; }

    public RelationshipTemplate? NoRelationship { get; set; }

    public bool FindViaSubjectSpouse { get; set; }
    
    public bool FindViaTargetSpouse { get; set; }

    public bool OmitSamePerson { get; set; }

    /// <summary>
    /// Defaults to a filter that accepts everyone. It is dereferenced with no null check wherever a
    /// spouse is examined, so it must stay non-null while either spouse option is on.
    /// </summary>
    public PersonFilter? SpouseFilter { get; set; } = DoNothingPersonFilter;

    public void AddTarget(Person target)
    {
        var relCalc = new RelationshipCalculator(_people, target);
        _relCalcList.Add(relCalc);

        if (FindViaTargetSpouse)
        {
            var families = target.GetFamiliesWhereParent();
            for (var i = 0; i < families.Count; i++)
            {
                var family = families[i];
                var spouse = family.Participants.GetSpouseOf(target);
                if (spouse == null)
                {
                    continue;
                }
                
                if (!ShouldAddTargetSpouseAsTarget(spouse.Person))
                {
                    continue;
                }
                
                // Spouse entries go directly after the target's own entry, and GetTemplates relies
                // on this order when it skips the spouse entries of a target that already matched.
                var spouseRelCalc = new RelationshipCalculator(_people, spouse.Person, target);
                _relCalcList.Add(spouseRelCalc);
            }
        }
    }
    
    /// <summary>
    /// A spouse is rejected if the filter refuses it or it already has a calculator as a Target, so
    /// adding both partners as targets creates no extra spouse entries.
    /// </summary>
    private bool ShouldAddTargetSpouseAsTarget(Person spouse)
    {
        if (!SpouseFilter!(spouse))
        {
            return false;
        }
        
        if (_relCalcList.Exists(rc => rc.Target == spouse))
        {
            return false;
        }

        return true;
    }
    
    public List<RelationshipTargetAndTemplate> GetTemplates(Person subject)
    {
        var list = new List<RelationshipTargetAndTemplate>();
        // Holds the last person that produced a template: the calculator's Spouse, or its Target
        // when it has none. Later entries whose Spouse is that person are skipped, so a matched
        // target is not reported again through its spouses.
        Person? previousTemplatePerson = null;
        for (var i = 0; i < _relCalcList.Count; i++)
        {
            var found = false;
            var relCalc = _relCalcList[i];

            if (previousTemplatePerson != null && relCalc.Spouse == previousTemplatePerson)
            {
                continue;
            }
                
            var relationship = relCalc.FindRelationship(subject);
            // True only when the relationship exists and both generation counts are zero, which
            // marks the subject as the target itself; with OmitSamePerson set, such entries are
            // dropped.
            var sameE1 = relationship?.GenerationsToTarget == 0 && relationship.GenerationsToSubject == 0;
            if (sameE1 && OmitSamePerson)
            {
                continue;
            }
                
            var template = RelationshipTemplates.GetTemplate(relationship);
            if (template != null)
            {
                found = true;
                var emitters = template.GetTemplate(_parser, subject);
                list.Add(new RelationshipTargetAndTemplate(relCalc.Target, emitters, null, sameE1) { TargetsPartner = relCalc.Spouse }) ;
            }

            // The subject-spouse search runs only when the direct lookup gave no template and the
            // calculator has no Spouse. Each accepted spouse with a template adds its own entry,
            // recording that spouse and building the emitters for the spouse rather than the
            // subject.
            if (template == null && relCalc.Spouse == null && FindViaSubjectSpouse)
            {
                var families = subject.GetFamiliesWhereParent();
                for (var j = 0; j < families.Count; j++)
                {
                    var family = families[j];
                    var spouse = family.Participants.GetSpouseOf(subject);
                    if (spouse == null)
                    {
                        continue;
                    }
                
                    if (!SpouseFilter!(spouse.Person))
                    {
                        continue;
                    }
                    
                    relationship = relCalc.FindRelationship(spouse.Person);
                    sameE1 = relationship?.GenerationsToTarget == 0 && relationship.GenerationsToSubject == 0;
                    template = RelationshipTemplates.GetTemplate(relationship);
                    if (template != null)
                    {
                        found = true;
                        var emitters = template.GetTemplate(_parser, spouse.Person);
                        list.Add(new RelationshipTargetAndTemplate(relCalc.Target, emitters, spouse.Person, sameE1));
                    }
                }

            }

            if (found)
            {
                previousTemplatePerson = relCalc.Spouse ?? relCalc.Target;
            }

            // A calculator that produced nothing gets a NoRelationship entry when one is set;
            // otherwise it contributes nothing.
            if (!found && NoRelationship != null)
            {
                var emitters = NoRelationship.GetTemplate(_parser, subject);
                list.Add(new RelationshipTargetAndTemplate(relCalc.Target, emitters, null, false));
            }
        }
        
        return list;
    }

    private static bool DoNothingPersonFilter(Person person) => true;

    private readonly IndexById<Person> _people = people;
    private readonly IParser _parser = parser;
    private readonly List<RelationshipCalculator> _relCalcList = [];
}
