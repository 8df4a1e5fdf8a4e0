/*
 * Decides whether an aggregation statement holds for a sender, receiver and subject, and records
 * each verdict in processedAggregationStatements. satisfiedAnalysis first has
 * extractAttributeAndJoinsFromStatement split the tokenised statement into ordered scopes. Each
 * scope is a list of attribute identifiers, each tagged with a union, intersection or
 * closing-bracket connector, and the scope is closed by an "and" or "or" junction. For each
 * identifier it loads the attribute and asks checkAttributePolicySatisfaction for true/false
 * outcomes, worked out by testing the tokenised content against the active state or transition and
 * the context instances. Outcomes are folded per attribute by their connector, then across scopes
 * by their junctions, stopping early once a junction settles the result. Aggregation statements
 * attached to a loaded attribute are tokenised and checked by recursing into satisfiedAnalysis,
 * which adds their own entries to the same field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.Collections;
using PMisuseAn.util;
using PMisuseAn.io;

namespace PMisuseAn.behaviour.model
{
    /// <summary>
    /// The only instance state is processedAggregationStatements, so one instance collects the
    /// verdict of every call made on it, recursive calls included.
    /// </summary>
    class NextAggregationSatisfactionTest
    {
        /// <summary>
        /// Each satisfiedAnalysis call adds one entry. The key is a new nested map, from statement
        /// text through scope junctions and attribute connectors down to per-map outcomes, and the
        /// value is that call's final verdict. The keys are dictionaries compared by reference, so
        /// analysing the same statement twice adds a second entry rather than colliding.
        /// </summary>
        public Dictionary<Dictionary<Dictionary<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>, string>, string>, bool> processedAggregationStatements = 
            new Dictionary<Dictionary<Dictionary<Dictionary<Dictionary<Attribute, Dictionary<Dictionary< Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>, string>, string>, bool>();
        
        //Process Only Aggregation
        public void satisfiedAnalysis(Agent sendAgent, Agent receiveAgent, Agent subjectAgent, ListDictionary tokenisedAggregationThenContent, ListDictionary tokenisedContent,
            string aggregationStatement, List<Object> parameterisedContextInstances,
            Dictionary<Dictionary<Agent, Agent>, ListDictionary> sendReceiveContextAgent, Context contextInstance)
        {
            //Aggregation Statement
            ListDictionary tokenisedTroughOut = extractAttributeAndJoinsFromStatement(tokenisedAggregationThenContent, contextInstance);
            // Maps the scope results of each throughout entry to the statement text; at the end it
            // becomes the key stored in processedAggregationStatements.
            Dictionary<Dictionary<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>, string>, string> satisfiedEvents_New=
                new Dictionary<Dictionary<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>, string>, string>();
            // Stays false when there are no scopes, so a statement with nothing usable after
            // "entails" is recorded as unsatisfied.
            bool isSatisfied = false;
            // Set when a junction settles the verdict, either by a true "or" scope or a false
            // "and" scope; it ends both the scope loop and this outer loop.
            bool exitCondsEarly = false;
            // The extractor returns exactly one entry, so this loop runs once. Its key holds the
            // identifiers named before "entails" and its value holds the ordered scopes.
            foreach(DictionaryEntry singleEntry in tokenisedTroughOut)//Throughout
            {
                //first aggregation policy part
                ListDictionary throughoutstatement = (ListDictionary)singleEntry.Key;
                // Each entry of connectorList is one scope: a list of one-entry {identifier →
                // connector} maps keyed by position, with the "and" or "or" that closed the scope
                // as its value.
                ListDictionary	connectorList = (ListDictionary)singleEntry.Value;
                //matched throughoustatement
                Dictionary<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>, string> satisfiedEvents =
                new Dictionary<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>, string>();
                foreach (DictionaryEntry scopeEntry in connectorList)
                {
                    // Positions come from a counter in the extractor that is never reset, so they
                    // keep rising across scopes rather than restarting at zero.
                    ListDictionary scopedAttribIdentifiers = (ListDictionary)scopeEntry.Key;
                    // The category text "and" or "or"; it is stored with this scope in
                    // satisfiedEvents and read back below as numberJoin.
                    string scopeJunction = (string)scopeEntry.Value;
                    // Collects, per identifier checked, a one-attribute map of its outcomes paired
                    // with the identifier's connector; the whole map becomes one key of
                    // satisfiedEvents.
                    Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>
                        attribJoinsObtained = new Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>();
                    // Identifiers are visited in position order. The loop can stop early once a
                    // connector has been decided, leaving later identifiers of the scope
                    // unchecked.
                    foreach (DictionaryEntry singleAttribEntry in scopedAttribIdentifiers)
                    {
                        // Set once a union is decided true or an intersection false, which stops
                        // the scan over identifiers.
                        bool joinDecided = false;
                        // Holds the outcomes of the last identifier checked. The join test after
                        // the inner loop iterates it, so every per-position list is expected to
                        // hold at least one identifier.
                        Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool> matchedOutcomes =null;
                        String matchedIdentifier = null;
                        string matchedAttribJoinConnecter = null;
                        ListDictionary attribIndIdentifier = (ListDictionary)singleAttribEntry.Value;
                        foreach (DictionaryEntry individualAttribIdentifier in attribIndIdentifier)
                        {
                            matchedIdentifier = (string)individualAttribIdentifier.Key;
                            matchedAttribJoinConnecter = (string)individualAttribIdentifier.Value;
                            //identifier example: statusX_Identifier1
                            Attribute attribHolder = MisUseAnObjectsDB.loadAttributeFull(matchedIdentifier, MainWindow.clusterName);
                            // Returns an empty map when the subject agent differs or the attribute
                            // is not a parameter of the active action or event. An empty map lets
                            // the join test below decide nothing for this identifier.
                            matchedOutcomes = checkAttributePolicySatisfaction(sendAgent, receiveAgent, subjectAgent,
                                tokenisedAggregationThenContent, tokenisedContent,
                                attribHolder, parameterisedContextInstances, sendReceiveContextAgent, contextInstance);

                            // A new one-entry map per identifier gives attribJoinsObtained a
                            // distinct reference key each time, so the Add below cannot hit a
                            // duplicate even when the same identifier comes up again.
                            Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>> test1 =
                                new Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>();
                            test1.Add(attribHolder, matchedOutcomes);
                            attribJoinsObtained.Add(test1, matchedAttribJoinConnecter);
                            //if there are attributes within
                            List<String>matchedAttribAgg= attribHolder.aggregation_statements;
                            // Each nested aggregation statement of the attribute is tokenised and
                            // analysed by a recursive call. Those verdicts go only into
                            // processedAggregationStatements and do not change this statement's
                            // result.
                            if(matchedAttribAgg.Count>0){
                                foreach(String singleaggregation_statement in matchedAttribAgg){
                                    string aggregState=singleaggregation_statement;
                                    // Order matters here: the nested statement is tokenised first,
                                    // and its tokenisedThenContent is then passed to the recursion
                                    // together with the outer tokenisedContent, unchanged.
                                    PolicyStatementAnalyser psAnaly = new PolicyStatementAnalyser();
                                    psAnaly.ifThenUnlessContentTokenisation(aggregState);
                                    satisfiedAnalysis(sendAgent, receiveAgent, subjectAgent, psAnaly.tokenisedThenContent, tokenisedContent,
                                        aggregState, parameterisedContextInstances,
                                        sendReceiveContextAgent, contextInstance);
                                }
                            }
                        }
                        //join
                        //if union check all instances for true, else false
                        foreach(KeyValuePair<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool> outcomes in matchedOutcomes){
                            KeyValuePair<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool> singleOutcome=outcomes;
                            bool status=singleOutcome.Value;
                            // One true outcome settles a "union" identifier and one false outcome
                            // settles an "intersection" identifier. A ")" connector never settles,
                            // so scanning moves on to the next position.
                            if(status && matchedAttribJoinConnecter.Equals("union")){
                                joinDecided=true;
                                break;
                            }
                            else if(!status && matchedAttribJoinConnecter.Equals("intersection")){
                                joinDecided=true;
                                break;
                            }
                        }//end foreach

                        // Once decided, later identifiers in this scope are neither loaded nor
                        // checked, and their nested statements are not analysed.
                        if(joinDecided)
                        {
                            break;
                        }
                    }//END FOREACH identifier of attribute individual
                    // satisfiedEvents grows by one scope on each pass of the scope loop, and its
                    // key is the fresh attribJoinsObtained map, so the Add never collides.
                    satisfiedEvents.Add(attribJoinsObtained, scopeJunction);
                    //Takes first top-bottom i.e. first joins encountered
                    foreach(KeyValuePair<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>, string> singleentry in satisfiedEvents){
                        KeyValuePair<Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string>, string> singleentry_=singleentry;
                        Dictionary<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string> dictOutermost=singleentry_.Key;
                        String numberJoin=singleentry_.Value;
                        // unionG is shared by every attribute of the scope. Each attribute's fold
                        // overwrites it, so the last attribute with at least one outcome decides
                        // the scope, and the value stays false if no attribute has any outcome.
                        bool unionG=false;//for pattern detection
                        foreach(KeyValuePair<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string> innersingleentry in dictOutermost){
                            KeyValuePair<Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>>, string> innersingleentry_=innersingleentry;
                            Dictionary<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>> dictInnermost= innersingleentry_.Key;
                            String numberJoin_=innersingleentry_.Value;
                            foreach(var attributescope in dictInnermost){
                                KeyValuePair<Attribute, Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>> scopedOutcomes=attributescope;
                                Attribute attribHolder = scopedOutcomes.Key;
                                Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool> matchedOutcomesScoped=scopedOutcomes.Value;
                                // counterI separates the first outcome of an attribute, which sets
                                // the starting value from the connector, from later outcomes,
                                // which combine with attributeJoinStore.
                                int counterI=0;//counter I
                                string attributeJoinStore="";
                                // Net effect: under "union" the result is true if any outcome is
                                // true, under "intersection" it is true only if all are true, and
                                // under ")" no branch matches, so the last outcome wins. Example,
                                // union over [false, true]: the first pass sets false and stores
                                // "union"; the second sees false, "union" and a true status, sets
                                // true and breaks.
                                foreach(KeyValuePair<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool> outcomes in matchedOutcomesScoped){
                                    KeyValuePair<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool> singleOutcome=outcomes;
                                    bool status=singleOutcome.Value;
                                    //Check if union is met
                                    if(counterI==0)
                                    {
                                        // A true first outcome under "union" is final; the break
                                        // also skips the overwrite at the end of the loop body.
                                        if(status && numberJoin_.Equals("union")){
                                            unionG=true;
                                            break;
                                        }
                                        else if(!status && numberJoin_.Equals("union")){
                                            unionG=false;
                                        }
                                        else if(!status && numberJoin_.Equals("intersection")){
                                            // A false first outcome under "intersection" is final
                                            // in the same way.
                                            unionG=false;
                                            break;
                                        }
                                        else if(status && numberJoin_.Equals("intersection")){
                                            unionG=true;//INTERSECTION
                                        }
                                        // Stores the connector so later outcomes know how to
                                        // combine. For ")" it matches none of the branches below.
                                        attributeJoinStore=numberJoin_;
                                    }
                                    else
                                    {
                                        if(unionG && attributeJoinStore.Equals("union")){
                                            break;//Always union - dont change since break
                                        }
                                        else if(!unionG && attributeJoinStore.Equals("union")){
                                            // The union is still false, so the first true outcome
                                            // flips it and ends the scan.
                                            if(status) //PREV SAW UNION - RE-assign to TRUE
                                            {
                                                unionG=true;
                                                break;
                                            }
                                            else if(!status){
                                                unionG=false;
                                            }
                                        }
                                        else if(unionG && attributeJoinStore.Equals("intersection")){
                                            // The intersection is still true, so a false status
                                            // turns it false. Example, intersection over [true,
                                            // false, true]: the second outcome sets false, and the
                                            // third pass then breaks on the branch below, giving
                                            // false.
                                            if(status)
                                            {
                                                unionG=true;
                                            }
                                            else if(!status){
                                                unionG=false;
                                            }
                                        }
                                        else if(!unionG && attributeJoinStore.Equals("intersection")){
                                            // Once an intersection has turned false, no later
                                            // outcome can make it true again.
                                            break;//dont change
                                        }
                                        attributeJoinStore=numberJoin_;
                                    }
                                    // Reached only when no branch broke out. It replaces the value
                                    // set above with the current outcome, so after any outcome
                                    // that is not final, the running value is that outcome itself.
                                    unionG=singleOutcome.Value;
                                    counterI++;
                                }
                            }
                        }
                        //Break exit if False and AND, each scope by its own stored junction
                        if(unionG && numberJoin.Equals("or")){
                            // A scope's junction is the one that followed it, and the last scope
                            // carries "and". Example, "A or B": if A is true the statement is
                            // satisfied at once; if A is false, B's result decides.
                            isSatisfied=true;
                            exitCondsEarly=true;
                            break;
                        }
                        else if(!unionG && numberJoin.Equals("or")){
                            // A false "or" scope leaves the verdict false for now; a later scope
                            // can still set it to true.
                            isSatisfied=false;
                        }
                        else if(unionG && numberJoin.Equals("and")){
                            // A true "and" scope makes the verdict true so far, subject to the
                            // scopes after it.
                            isSatisfied=true;
                        }
                        else if(!unionG && numberJoin.Equals("and"))
                        {
                            // A false "and" scope settles the statement as unsatisfied, and no
                            // later scope is checked.
                            exitCondsEarly=true;
                            isSatisfied=false;
                            break;
                        }
                    }
                    // Leaves the scope loop as soon as a junction has settled the verdict, so the
                    // remaining scopes are not checked at all.
                    if(exitCondsEarly){
                        break;
                    }
                }
                // At destination, check if union or intersection - if intersection break early
                satisfiedEvents_New.Add(satisfiedEvents, aggregationStatement);
                if(exitCondsEarly){
                    break;
                }
            }
            // The key is a new map on every call, so this Add never collides. A verdict is
            // recorded even when there were no scopes, in which case it is false.
            processedAggregationStatements.Add(satisfiedEvents_New, isSatisfied);
        }//end of satisfiedAnalysis
        

        //Process all with context and attributes
        private ListDictionary extractAttributeAndJoinsFromStatement(ListDictionary tokenisedAggregationThenContent, Context contextInstance){
            String temporalconds = "";
            int totalEntriesActual = HistorySerialisationEngine.totalInteractions();
            // Maps each scope list to the "and" or "or" category that closed it, in token order.
            // Example tokens: attribute A, entails, attribute B, union, attribute C, intersection,
            // or, attribute D, closingBracket. These give head {0:A}, scope {0:{B:union},
            // 1:{C:intersection}} closed by "or", and trailing scope {2:{D:")"}} closed by "and".
            ListDictionary scopesInOrder = new ListDictionary();
            int counterOuter = 0;
            ListDictionary inScopeAttributeIdentifiers = new ListDictionary();//attribute,connector
            ListDictionary allInScopeAttributeIdentifiers = new ListDictionary();//attributes,identifier,connector
            int counterInner = 0;
            // Flips to true at "entails". Attribute tokens before it form the statement's head
            // list; those after it feed the scopes.
            bool startOfAttributeDirective = false;
            // Holds the latest attribute identifier. It is not cleared after use, so a later
            // connector with no attribute before it records the same identifier again.
            String ifActiveIdentifier = "";
            String unionIntersectionIdentifier = "";
            String junction = "";//and/or
            // Each entry's key must be an int, and its value maps category text to token text.
            foreach(DictionaryEntry entry_ in tokenisedAggregationThenContent){
                int keyIndicator=(int)entry_.Key;
                Dictionary<string, string> dictTokenised = (Dictionary<string, string>)entry_.Value;
                foreach(KeyValuePair<string, string> singleentry in dictTokenised)
                {
                    KeyValuePair<string, string> singleentry_ = singleentry;
                    string category = singleentry_.Key;
                    string tokeniseddetail = singleentry_.Value;
                    //Example---attribute : individual
                    //Example--temporalconstraint 
                    if (category.Equals("temporalconstraint"))
                    {
                        temporalconds = tokeniseddetail;
                    }
                    else if (category.Equals("attribute"))//capture
                    {
                        ifActiveIdentifier = tokeniseddetail;
                        // Only non-empty identifiers seen before "entails" join the head list.
                        if (!startOfAttributeDirective && tokeniseddetail.Count() > 0)
                        {
                            inScopeAttributeIdentifiers.Add(counterInner, tokeniseddetail);
                            counterInner++;
                        }
                    }
                    else if (category.Equals("entails"))//startswithattributecondition
                    {
                        unionIntersectionIdentifier = tokeniseddetail;
                        startOfAttributeDirective = true;
                    }
                    else if (category.Equals("union"))
                    {
                        unionIntersectionIdentifier = tokeniseddetail;
                        // A connector that comes before "entails", or when no identifier has been
                        // seen yet, is not recorded.
                        if (startOfAttributeDirective && ifActiveIdentifier.Count() > 0)
                        {
                            ListDictionary entryAttribJoin = new ListDictionary();
                            // The category itself is stored as the connector, so satisfiedAnalysis
                            // compares against the literal words "union" and "intersection".
                            entryAttribJoin.Add(ifActiveIdentifier, category);
                            allInScopeAttributeIdentifiers.Add(counterOuter, entryAttribJoin);
                            counterOuter++;
                        }
                    }
                    else if (category.Equals("intersection"))
                    {
                        unionIntersectionIdentifier = tokeniseddetail;
                        if (startOfAttributeDirective && ifActiveIdentifier.Count() > 0)
                        {
                            ListDictionary entryAttribJoin = new ListDictionary();
                            entryAttribJoin.Add(ifActiveIdentifier, category);
                            allInScopeAttributeIdentifiers.Add(counterOuter, entryAttribJoin);
                            counterOuter++;
                        }
                    }
                    else if (category.Equals("closingBracket"))
                    {
                        unionIntersectionIdentifier = tokeniseddetail;
                        if (startOfAttributeDirective && ifActiveIdentifier.Count() > 0)
                        {
                            ListDictionary entryAttribJoin = new ListDictionary();
                            // A closing bracket records ")" as the connector, which
                            // satisfiedAnalysis treats as neither union nor intersection.
                            entryAttribJoin.Add(ifActiveIdentifier, ")");
                            allInScopeAttributeIdentifiers.Add(counterOuter, entryAttribJoin);
                            counterOuter++;
                        }
                    }
                    else if (category.Equals("and"))
                    {
                        junction = tokeniseddetail;
                        if (startOfAttributeDirective)
                        {
                            // The "and" closes the current scope and starts a new one. The
                            // trailing scope with no following junction is added as an "and"
                            // scope after the tokens.
                            scopesInOrder.Add(allInScopeAttributeIdentifiers, category);
                            allInScopeAttributeIdentifiers = new ListDictionary();
                        }
                    }
                    else if (category.Equals("or"))
                    {
                        // Closes the current scope like "and", but tags it "or", which
                        // satisfiedAnalysis treats as satisfied at once if the scope is true.
                        junction = tokeniseddetail;
                        if (startOfAttributeDirective)
                        {
                            scopesInOrder.Add(allInScopeAttributeIdentifiers, category);
                            allInScopeAttributeIdentifiers = new ListDictionary();
                        }
                    }
                    //Example: openingBracket: (
                    else  if(category.Equals("openingBracket")){
                        continue;
                    }
                    else  if(category.Equals("closingsquarebracket")){
                        continue;
                    }
                        //Example: openingsquarebracket: [
                    else  if(category.Equals("openingsquarebracket")){
                        continue;
                    }
                }
            }
            // An empty trailing scope is dropped. A junction that directly follows another
            // junction still adds an empty scope to scopesInOrder.
            if (allInScopeAttributeIdentifiers.Count > 0)
            {
                scopesInOrder.Add(allInScopeAttributeIdentifiers, "and");
            }
            // Exactly one entry, with the head identifiers as key and the ordered scopes as value;
            // satisfiedAnalysis depends on this shape.
            return new ListDictionary() { { inScopeAttributeIdentifiers, scopesInOrder } };

        }

        
        /// <summary>
        /// Rates one attribute for the given subject. The attribute must first be found by name
        /// among the parameters of the current state's active action or the current transition's
        /// active event; only then is each token of tokenisedContent tested.
        /// </summary>
        private static Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool> checkAttributePolicySatisfaction(Agent sendAgent, Agent receiveAgent, Agent subjectAgent,
            ListDictionary tokenisedAggregationThenContent, ListDictionary tokenisedContent, Attribute attribute,
            List<Object> parameterisedContextInstances, Dictionary<Dictionary<Agent, Agent>, ListDictionary> sendReceiveContextAgent, Context contextInstance)
        {
            // Maps each group of token results to the join text that ended it, or to "NOJOIN" for
            // the last group. It is declared outside the per-entry loop, so groups from every
            // matching map entry pile up and the fold reads them all.
            ListDictionary statusNOJOINS = new ListDictionary();
            // Holds one bool per handled token of the current group. Structural tokens add true,
            // so only failed tests can make a group false.
            ListDictionary scopeEval = new ListDictionary();
            String temporalconds = "";
            // Starts the synthetic keys for scopeEval at the history size, so new keys follow on
            // from that count.
            int totalEntriesActual = HistorySerialisationEngine.totalInteractions();
            // Changed only by the fold below. If the fold skips every group, the earlier value
            // stays.
            bool isSatisfied = false;
            
            //should be dictionary of various sendrecieve contatenated- nested dict
            Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool> statusOutermost = new Dictionary<Dictionary<Dictionary<Agent, Agent>, ListDictionary>, bool>();
            int counter1=0;
                // These locals live outside the loop, so values from one map entry carry into the
                // next unless they are overwritten.
                State stateLocal = null;
                Transition transitionLocal = null;
               Agent senderLocal = null;
                Agent receiverLocal = null;
                Agent subjectAgentLocal = null;
                foreach(KeyValuePair<Dictionary<Agent, Agent>, ListDictionary> entry_ in sendReceiveContextAgent){

                KeyValuePair<Dictionary<Agent, Agent>, ListDictionary> innerentry_ = entry_;
                Dictionary<Agent, Agent> sendRecieveAgent = innerentry_.Key;
                    // If the inner map holds several pairs, the last one enumerated is kept.
                    foreach(KeyValuePair<Agent, Agent> keyValPair in sendRecieveAgent){
                        KeyValuePair<Agent, Agent> keyValPair_=keyValPair;
                        senderLocal = keyValPair_.Key;
                        receiverLocal = keyValPair_.Value;
                    }
                    
                    ListDictionary action = innerentry_.Value;
                    // The last subject entry wins. A State clears the transition and a Transition
                    // clears the state, so at most one of the two is set afterwards.
                    foreach (DictionaryEntry entry in action)
                    {
                        subjectAgentLocal = (Agent)entry.Key;
                        if (entry.Value is State)
                        {
                            stateLocal = (State)entry.Value;
                            transitionLocal = null;
                        }
                        else if (entry.Value is Transition)
                        {
                            transitionLocal = (Transition)entry.Value;
                            stateLocal = null;
                        }
                    }
                 //first validate whether the attrib in target of that state or transition's activeAction activeAttributes
                if (subjectAgent.agentName.Equals(subjectAgentLocal.agentName))
                    {
                        // Matching is by name only: the attribute counts if an attribute with the
                        // same name is among the parameters.
                        bool attributeMatched = false;
                        
                        // A state takes precedence; the transition branch runs only when no state
                        // is set.
                        if (stateLocal != null)
                        {
                            Action activeAction = stateLocal.activeAction;
                            if (activeAction != null)
                            {
                            List<Attribute> activeAttributes = (List<Attribute>)activeAction.parameterisedOperationalAttributes;
                            foreach (Attribute attri in activeAttributes)
                            {
                                Attribute attriLocal = attri;
                                if(attribute.name.Equals(attriLocal.name)){
                                    attributeMatched=true;
                                    break;
                                }

                            }
                            }
                        }
                        else
                            if (transitionLocal != null)
                            {
                                Transition transitionHolder = transitionLocal;
                                Event eventHolder = transitionHolder.activeEvent;
                                if (eventHolder != null)
                                {
                                    foreach (Attribute attri in eventHolder.parameterisedOperationalAttributes)
                                    {
                                        Attribute attriLocal = attri;
                                        if (attribute.name.Equals(attriLocal.name))
                                        {
                                            attributeMatched = true;
                                            break;
                                        }

                                    }
                                }
                            }
                    // Without a match this map entry adds nothing to the result.
                    if (attributeMatched)
                    {
                        bool functionalatt = false;
                        bool groupfunc = false;
                        // scopeVal and ifExisting name the subject of the latest test: an
                        // attribute, sender, receiver, subject, group function or functional
                        // attribute. A following "number" or "string" token compares against that
                        // subject.
                        String scopeVal = "";
                        // Set by the last comparison token and reused by every later value token,
                        // across groups, until another comparison token replaces it.
                        String operationResolver = "";
                        string ifExisting = "";
                        string junction = "";
                        // Every handled token adds exactly one bool under a new key, with these
                        // exceptions: a "number" that does not parse or follows a subject other
                        // than an attribute adds nothing, and so does an unknown category. Tokens
                        // are visited in the order of the outer list and then of each inner
                        // dictionary.
                        foreach (DictionaryEntry entr in tokenisedContent)
                        {
                            Dictionary<string, string> contentDict = (Dictionary<string, string>)entr.Value;
                            foreach (KeyValuePair<string, string> singleContentDict in contentDict)
                            {
                                KeyValuePair<string, string> singleContentDict_ = singleContentDict;
                                string keyEntr = singleContentDict_.Key;
                                string valEntr = singleContentDict_.Value;
                                if (keyEntr.Equals("functionalAttribute"))
                                {
                                    // Compares the state name, or for a transition the state it
                                    // ends in, with the token text. With neither a state nor a
                                    // transition set, the test fails.
                                    bool satisfied1 = false;
                                    if (stateLocal != null)
                                    {
                                        if (stateLocal.name.Equals(valEntr))
                                        {
                                            functionalatt = true;
                                            // The counter is advanced after each Add so the next
                                            // key is new; ListDictionary.Add throws
                                            // ArgumentException on a key already present.
                                            scopeEval.Add(totalEntriesActual, true);
                                        totalEntriesActual++;
                                            satisfied1 = true;
                                            scopeVal = valEntr;
                                            ifExisting = keyEntr;
                                        }
                                    
                                    }
                                    else if (transitionLocal != null)
                                    {
                                        // For a transition, the test uses endState, the state the
                                        // transition leads to.
                                        String endSt = transitionLocal.endState;
                                        if (endSt.Equals(valEntr))
                                        {
                                            functionalatt = true;
                                            satisfied1 = true;
                                            scopeEval.Add(totalEntriesActual, true);
                                        totalEntriesActual++;
                                            scopeVal = valEntr;
                                            ifExisting = keyEntr;
                                        }
                                    
                                    }
                                    if (!satisfied1)
                                    {
                                        scopeEval.Add(totalEntriesActual, false);
                                        totalEntriesActual++;
                                    }
                                }
                                else  if (keyEntr.Equals("temporalconstraint"))
                                {
                                    // Temporal constraints are recorded but always count as true
                                    // in the group.
                                    scopeEval.Add(totalEntriesActual, true);
                                    temporalconds = valEntr;
                                    totalEntriesActual++;
                                }
                                //Example: suspectedCompromise
                                else  if (keyEntr.Equals("attribute"))
                                {
                                    // True when an Attribute among the context instances has this
                                    // name. On a match that attribute becomes the subject of later
                                    // value tests; on a miss the previous subject stays.
                                    bool attrMatch = false;
                                    foreach (Object entryR1 in parameterisedContextInstances)
                                    {
                                        Object entry__here = entryR1;
                                        Attribute attriben = entry__here as Attribute;
                                        if (attriben != null)
                                        {
                                            Attribute attribHolder = attriben;
                                            if (attribHolder.name.Equals(valEntr))
                                            {
                                                scopeEval.Add(totalEntriesActual, true);
                                                totalEntriesActual++;
                                                attrMatch = true;
                                                scopeVal = valEntr;
                                                ifExisting = keyEntr;
                                                break;
                                            }
                                        }
                                    }
                                    if (!attrMatch)
                                    {
                                        scopeEval.Add(totalEntriesActual, false);
                                        totalEntriesActual++;
                                    }

                                }
                                else if (keyEntr.Equals("number"))
                                {
                                    double ij = 0.0;
                                    // Text that does not parse as a number adds no entry, and
                                    // neither does a number whose subject is not an attribute.
                                    if (double.TryParse(valEntr, out ij))
                                    {
                                        double valent = Convert.ToDouble(valEntr);
                                        // Example: subject attribute with activeDomain "12",
                                        // operator ">" and token "10" gives 12 > 10, so true is
                                        // added. With "<" no instance passes, and false is added
                                        // after the scan.
                                        if (ifExisting.Equals("attribute"))
                                        {
                                            bool satisfied1 = false;
                                            foreach (Object entryR1 in parameterisedContextInstances)
                                            {
                                                Object entry__here = entryR1;
                                                Attribute attriben = entry__here as Attribute;
                                                if (attriben != null)
                                                {
                                                    Attribute attribHolder = attriben;
                                                    // operationResolver holds the text of the last
                                                    // comparison token, such as "=", "≠", "<" or ">",
                                                    // compared literally.
                                                    if (operationResolver.Equals("="))
                                                    {
                                                        if (attribHolder.name.Equals(scopeVal))
                                                        {
                                                            // An activeDomain that does not parse as a number
                                                            // cannot pass the comparison.
                                                            if (double.TryParse(attribHolder.activeDomain, out ij))
                                                            {
                                                                double attriVal = Convert.ToDouble(attribHolder.activeDomain);
                                                                if (attriVal == valent)
                                                                {
                                                                    scopeEval.Add(totalEntriesActual, true);
                                                                    totalEntriesActual++;
                                                                    satisfied1 = true;
                                                                    break;
                                                                }
                                                            }
                                                        }

                                                    }
                                                    else if (operationResolver.Equals("≠"))
                                                    {
                                                        if (attribHolder.name.Equals(scopeVal))
                                                        {
                                                            if (double.TryParse(attribHolder.activeDomain, out ij))
                                                            {
                                                                double attriVal = Convert.ToDouble(attribHolder.activeDomain);
                                                                if (attriVal != valent)
                                                                {
                                                                    scopeEval.Add(totalEntriesActual, true);
                                                                    totalEntriesActual++;
                                                                    satisfied1 = true;
                                                                    break;
                                                                }
                                                            }
                                                        }

                                                    }
                                                    else if (operationResolver.Equals("<"))
                                                    {
                                                        if (attribHolder.name.Equals(scopeVal))
                                                        {
                                                            if (double.TryParse(attribHolder.activeDomain, out ij))
                                                            {
                                                                double attriVal = Convert.ToDouble(attribHolder.activeDomain);
                                                                if (attriVal < valent)
                                                                {
                                                                    scopeEval.Add(totalEntriesActual, true);
                                                                    totalEntriesActual++;
                                                                    satisfied1 = true;
                                                                    break;
                                                                }
                                                            }
                                                        }

                                                    }
                                                    else if (operationResolver.Equals(">"))
                                                    {
                                                        if (attribHolder.name.Equals(scopeVal))
                                                        {
                                                            if (double.TryParse(attribHolder.activeDomain, out ij))
                                                            {
                                                                double attriVal = Convert.ToDouble(attribHolder.activeDomain);
                                                                if (attriVal > valent)
                                                                {
                                                                    scopeEval.Add(totalEntriesActual, true);
                                                                    totalEntriesActual++;
                                                                    satisfied1 = true;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // Reached when no attribute with the subject's name
                                            // passes the comparison, or when the operator is none
                                            // of the four.
                                            if (!satisfied1)
                                            {
                                                scopeEval.Add(totalEntriesActual, false);
                                                totalEntriesActual++;
                                            }
                                        }
                                    }

                                }
                                else if (keyEntr.Equals("string"))
                                {
                                    //If within the attributes
                                    bool satisfied1 = false;
                                    // The meaning of a string token depends on the subject set
                                    // earlier. For an attribute, its activeDomain text is
                                    // compared. For sender, receiver and subject, the name of the
                                    // agent passed into this method is compared, not the locals
                                    // read from the map.
                                    if (ifExisting.Equals("attribute"))
                                    {
                                        foreach (Object entryR1 in parameterisedContextInstances)
                                        {
                                            Object entry__here = entryR1;
                                            Attribute attriben = entry__here as Attribute;
                                            if (attriben != null)
                                            {
                                                Attribute attribHolder =attriben;
                                                if (operationResolver.Equals("="))
                                                {
                                                    if (attribHolder.name.Equals(scopeVal))
                                                    {
                                                        // An exact, case-sensitive comparison of the domain
                                                        // text with the token.
                                                        if (attribHolder.activeDomain.Equals(valEntr))
                                                        {
                                                            scopeEval.Add(totalEntriesActual, true);
                                                            totalEntriesActual++;
                                                            satisfied1 = true;
                                                            break;
                                                        }
                                                    }

                                                }
                                                else if (operationResolver.Equals("≠"))
                                                {
                                                    if (attribHolder.name.Equals(scopeVal))
                                                    {
                                                        if (!attribHolder.activeDomain.Equals(valEntr))
                                                        {
                                                            scopeEval.Add(totalEntriesActual, true);
                                                            totalEntriesActual++;
                                                            satisfied1 = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                        
                                            }
                                        }

                                    }
                                    else if (ifExisting.Equals("receiver"))
                                    {
                                        //Assume context is directed towards sendAgent only
                                        
                                        foreach (Object entryR1 in parameterisedContextInstances)
                                        {
                                            // The instance itself is not read. The agent test runs
                                            // on the first pass, so with no context instances the
                                            // result is false.
                                            Object entry__here = entryR1;
                                            {

                                                if (operationResolver.Equals("="))
                                                {
                                                    if (receiveAgent.agentName.Equals(valEntr))
                                                    {
                                                        scopeEval.Add(totalEntriesActual, true);
                                                        totalEntriesActual++;
                                                        satisfied1 = true;
                                                        break;
                                                    }

                                                }
                                                else if (operationResolver.Equals("≠"))
                                                {
                                                    if (!receiveAgent.agentName.Equals(valEntr))
                                                    {
                                                        scopeEval.Add(totalEntriesActual, true);
                                                        totalEntriesActual++;
                                                        satisfied1 = true;
                                                        break;
                                                    }
                                                }
                                        
                                            }
                                        }

                                    }
                                    else if (ifExisting.Equals("sender"))
                                    {
                                        //Assume context is directed towards sendAgent only
                                        foreach (Object entryR1 in parameterisedContextInstances)
                                        {
                                            // As with the receiver, the loop only requires at
                                            // least one context instance before the sender's name
                                            // is tested.
                                            Object entry__here = entryR1;
                                            {
                                                if (operationResolver.Equals("="))
                                                {
                                                    if (sendAgent.agentName.Equals(valEntr))
                                                    {
                                                        scopeEval.Add(totalEntriesActual, true);
                                                        totalEntriesActual++;
                                                        satisfied1 = true;
                                                        break;
                                                    }

                                                }
                                                else if (operationResolver.Equals("≠"))
                                                {
                                                    if (!sendAgent.agentName.Equals(valEntr))
                                                    {
                                                        scopeEval.Add(totalEntriesActual, true);
                                                        totalEntriesActual++;
                                                        satisfied1 = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                    }
                                    else if (ifExisting.Equals("subject"))
                                    {
                                        foreach (Object entryR1 in parameterisedContextInstances)
                                        {
                                            // The subject test likewise runs at most once, and
                                            // only if some context instance exists.
                                            Object entry__here = entryR1;
                                            {
                                                if (operationResolver.Equals("="))
                                                {
                                                    if (subjectAgent.agentName.Equals(valEntr))
                                                    {
                                                        scopeEval.Add(totalEntriesActual, true);
                                                        totalEntriesActual++;
                                                        satisfied1 = true;
                                                        break;
                                                    }

                                                }
                                                else if (operationResolver.Equals("≠"))
                                                {
                                                    if (!subjectAgent.agentName.Equals(valEntr))
                                                    {
                                                        scopeEval.Add(totalEntriesActual, true);
                                                        totalEntriesActual++;
                                                        satisfied1 = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                    }
                                    // Any other subject, such as a group function or functional
                                    // attribute, or any operator other than "=" and "≠", leaves
                                    // the test false.
                                    if (!satisfied1)
                                    {
                                        scopeEval.Add(totalEntriesActual, false);
                                        totalEntriesActual++;
                                    }
                                }
                                else if (keyEntr.Equals("and"))
                                {
                                    // The join token counts as true in the group it ends. Its
                                    // text, not its category, is stored as the join that the fold
                                    // compares with "∧" and "V".
                                    scopeEval.Add(totalEntriesActual, true);
                                    totalEntriesActual++;
                                    junction = valEntr;
                                    // The finished group is stored and a new list is started, so
                                    // each group is a separate key.
                                    statusNOJOINS.Add(scopeEval, valEntr);
                                    scopeEval = new ListDictionary();
                                }
                                else if (keyEntr.Equals("or"))
                                {
                                    scopeEval.Add(totalEntriesActual, true);
                                    totalEntriesActual++;
                                    junction = valEntr;
                                    statusNOJOINS.Add(scopeEval, valEntr);
                                    scopeEval = new ListDictionary();
                                }
                                else if (keyEntr.Equals("sender"))
                                {
                                    // Naming a role sets the subject for a following string test;
                                    // the token itself counts as true.
                                    scopeEval.Add(totalEntriesActual, true);
                                    totalEntriesActual++;
                                    ifExisting = keyEntr;
                                    scopeVal = valEntr;
                                }
                                else if ((keyEntr.Equals("lessthan")) || (keyEntr.Equals("greaterthan")) || (keyEntr.Equals("equals")) || (keyEntr.Equals("notequals")))
                                {
                                    // The operator text is kept for all later number and string
                                    // tokens, including those in later groups.
                                    scopeEval.Add(totalEntriesActual, true);
                                    totalEntriesActual++;
                                    operationResolver = valEntr;
                                }
                                else if (keyEntr.Equals("receiver"))
                                {
                                    scopeEval.Add(totalEntriesActual, true);
                                    totalEntriesActual++;
                                    ifExisting = keyEntr;
                                    scopeVal = valEntr;
                                }
                                else if (keyEntr.Equals("subject"))
                                {
                                    scopeEval.Add(totalEntriesActual, true);
                                    totalEntriesActual++;
                                    ifExisting = keyEntr;
                                    scopeVal = valEntr;
                                }
                                else if (keyEntr.Equals("groupFunction"))
                                {
                                    // True when a GroupFunction among the context instances has
                                    // this name. It then becomes the subject, which makes a
                                    // following string test false and a following number test add
                                    // nothing.
                                    bool satisfied1 = false;
                                    foreach (Object entryR1 in parameterisedContextInstances)
                                    {
                                        Object entry__here = entryR1;
                                        GroupFunction thisIsGroupFunction = entry__here as GroupFunction;
                                        if (thisIsGroupFunction != null)
                                           
                                        {
                                            GroupFunction functionHere = thisIsGroupFunction;
                                            if(functionHere.functionName.Equals(valEntr)){
                                            groupfunc = true;
                                            scopeEval.Add(totalEntriesActual, true);
                                            totalEntriesActual++;
                                            satisfied1 = true;
                                            ifExisting = keyEntr;
                                            scopeVal = valEntr;
                                            break;
                                            }
                                        }
                                    }
                                    if (!satisfied1)
                                    {
                                        scopeEval.Add(totalEntriesActual, false);
                                        totalEntriesActual++;
                                    }
                                    
                                }
                                else  if(keyEntr.Equals("openingBracket")){
                                    // Brackets and commas add true, so they never make a group
                                    // false.
                                    scopeEval.Add(totalEntriesActual, true);
                                    totalEntriesActual++;
                                }
                                else  if(keyEntr.Equals("comma")){
                                    scopeEval.Add(totalEntriesActual, true);
                                    totalEntriesActual++;
                                }
                                else  if(keyEntr.Equals("closingBracket")){
                                    if (functionalatt)
                                    {
                                        functionalatt = false;
                                    }
                                    else if (groupfunc)
                                    {
                                        groupfunc = false;
                                    }
                                    scopeEval.Add(totalEntriesActual, true);
                                    totalEntriesActual++;
                                }
                                else  if(keyEntr.Equals("closingsquarebracket")){
                                    scopeEval.Add(totalEntriesActual, true);
                                    totalEntriesActual++;
                                }
                                else  if(keyEntr.Equals("openingsquarebracket")){
                                    scopeEval.Add(totalEntriesActual, true);
                                    totalEntriesActual++;
                                }
                            }
                        }
                        // scopeEval can already be a key here when an earlier matching map entry
                        // ended without a join and left the same list stored. A copy is then added
                        // instead, because ListDictionary.Add would throw on the same key.
                        if (statusNOJOINS.Contains(scopeEval))
                        {
                            ListDictionary expand = new ListDictionary();
                            foreach (DictionaryEntry entry in scopeEval)
                            {
                                expand.Add(entry.Key, entry.Value);
                            }
                            statusNOJOINS.Add(expand, "NOJOIN");
                        }
                        else
                        {
                            statusNOJOINS.Add(scopeEval, "NOJOIN");
                        }
                        // Groups are folded left to right. A group is true only if none of its
                        // entries is false. A false group before "∧" skips the rest of its "∧"
                        // chain, and a "V" join stops at the first true one.
                        bool skipAndChain = false;
                        // Example: groups {T,T} "∧", {T,F} "∧", {T} "NOJOIN". The second group is
                        // false before "∧", so the third is skipped and the result is false. With
                        // {F} "V", {T} "NOJOIN", the first group is false, the second is true, and
                        // the result is true.
                        foreach (DictionaryEntry entryJoinSeqOfEntries in statusNOJOINS)
                        {
                            ListDictionary scopedSets = (ListDictionary)entryJoinSeqOfEntries.Key;
                            string lastJoinIdentify = (string)entryJoinSeqOfEntries.Value;
                            if (skipAndChain)
                            {
                                // Skipping continues while each skipped group is itself followed
                                // by "∧". The group after the first skipped group with another
                                // join is evaluated again.
                                skipAndChain = lastJoinIdentify.Equals("∧");
                                continue;
                            }
                            bool scopedHasFalse = false;
                            foreach (DictionaryEntry entryVal in scopedSets)
                            {
                                bool valBool = (bool)entryVal.Value;
                                //If at least one false, set to false 
                                if (!valBool)
                                {
                                    scopedHasFalse = true;
                                }
                            }
                            //If one false, than entire scope is false 
                            if (!scopedHasFalse)
                            {
                                // isSatisfied ends as the value of the last group actually
                                // evaluated.
                                isSatisfied = true;
                            }
                            else
                            {
                                isSatisfied = false;
                            }
                            if ((lastJoinIdentify.Equals("∧")) && (!isSatisfied))
                            {
                                skipAndChain = true;
                            }
                            else if ((lastJoinIdentify.Equals("V")) && (isSatisfied))
                            {
                                break;
                            }
                        }
                        // The key is the whole input map rather than the pair that matched, and
                        // the value is the fold over every group collected so far.
                        statusOutermost.Add(sendReceiveContextAgent, isSatisfied);//if false will remain false
                    }
                    
                }
            }
            // Empty when no map entry has the given subject, or when the attribute is not a
            // parameter of the matching entry's active action or event.
            return statusOutermost;
        }//End of checkAttributePolicySatisfaction
    }
}
