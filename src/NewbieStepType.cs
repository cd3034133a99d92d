/*
 * Numbers the newbie steps from 0 to 6, each with a fixed explicit value.
 */
using UnityEngine;

public enum NewbieStepType
{
    Step0_None              = 0,
    Step1_WaitClickCloud    = 1,
    Step2_GainEnergy        = 2,
    Step3_Rain              = 3,
    Step4_TimeSpeed         = 4,
    Step5_CollectAnimal     = 5,
    Step6_End               = 6,
}
