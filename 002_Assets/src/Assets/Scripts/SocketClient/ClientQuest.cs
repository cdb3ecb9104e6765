/*
 * Holds a quest's progress state; Create starts it unfinished at progress zero and looks up its
 * config reference by id.
 */
using System;

public class ClientQuest
{
    public int Id;
    public bool Finish;
    public int Progress;

    public proto.QuestReference Reference;

    public ClientQuest()
    {

    }

    public static ClientQuest Create(int questId)
    {
        ClientQuest cq = new ClientQuest();
        cq.Id = questId;
        cq.Finish = false;
        cq.Progress = 0;
        cq.Reference = GlobalConfig.GetQuestReference(questId);

        return cq;
    }
}
