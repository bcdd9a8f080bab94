/*
 * Character table indexed by its id field, with lookup of one record by id and access to the whole
 * Records list for iteration.
 */
using System.Collections.Generic;

public class ConfigCharacter : SGConfigDataTable<ConfigCharacterRecord>
{
    protected override void RebuildIndex()
    {
        this.RebuildIndexByField<int>("id");
    }

    public ConfigCharacterRecord GetStatByID(int id)
    {
        return this.GetRecordByIndex<int>("id", id);
    }

    public List<ConfigCharacterRecord> GetAllChars(){
        return Records;
    }
}
