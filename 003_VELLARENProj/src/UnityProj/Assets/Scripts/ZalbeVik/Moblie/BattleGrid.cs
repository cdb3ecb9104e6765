using UnityEngine;

namespace ZalbeVik.Moblie
{
	public static class BattleGrid
	{
		public static Vector3 Center=Vector3.zero;

		public static float RowSpace=2.5f;

		public static float ColumnSpace=2.0f;

		public static float ColumnSpaceAdjust;

		public static float Radius=2.0f;

		public static BattleFormation Formation=BattleFormation.SixGrid;

		public static float SideDistance=4.0f;

		public enum BattleFormation
		{
			SixGrid=1,

			FiveStars=2,

			Parallel=3,

			TIGHT_SQUARE=SixGrid,

			STANDARD=Parallel,

			Special3=Parallel,
		}
		
		public static void UpdatePositions(Vector3 centerPosition)
		{
			Vector3 v3=Center=centerPosition;

			if(Formation==BattleFormation.SixGrid)
			{
				v3.z+=RowSpace;

				for(int row=0;row<3;row++)
				{
					for(int jj=0;jj<2;jj++)
					{
						int pos=Matrix[row,jj];
						PositionsLeft[pos]=v3+new Vector3((jj+1)*-1*ColumnSpace+row*-1*ColumnSpaceAdjust,0f,row*-1*RowSpace);
						PositionsRight[pos]=v3+new Vector3((jj+1)*ColumnSpace+row*ColumnSpaceAdjust,0f,row*-1*RowSpace);
					}
				}
				
				return;
			}

			if(Formation==BattleFormation.FiveStars)
			{
				Vector3 v3l=GetLeftCenter();
				Vector3 v3r=GetRightCenter();
				Vector3 v0=new Vector3(-Radius,0f,0f);
				Vector3 v1=new Vector3(Radius,0f,0f);

				for(int i=0;i<5;i++)
				{
					int index=MatrixFiveStars[i];
					PositionsLeft[index]=(Quaternion.AngleAxis(i*-72,Vector3.up))*v0+v3l;
					PositionsRight[index]=(Quaternion.AngleAxis(i*72,Vector3.up))*v1+v3r;
				}
				
				return;
			}

			if(Formation==BattleFormation.Parallel)
			{
				PositionsLeft[1]=new Vector3(Center.x-SideDistance/2.0f,Center.y,Center.z+RowSpace/2.0f);
				PositionsLeft[2]=PositionsLeft[1]+new Vector3(0.0f,0.0f,-RowSpace);
				PositionsLeft[3]=PositionsLeft[1]+new Vector3(-ColumnSpace,0.0f,0.0f);
				PositionsLeft[4]=PositionsLeft[2]+new Vector3(-ColumnSpace,0.0f,0.0f);
				PositionsLeft[5]=new Vector3(Center.x-2f*ColumnSpace-SideDistance/2.0f+ColumnSpaceAdjust,Center.y,Center.z);

				PositionsRight[1]=new Vector3(Center.x+SideDistance/2.0f,Center.y,Center.z+RowSpace/2.0f);
				PositionsRight[2]=PositionsRight[1]+new Vector3(0.0f,0.0f,-RowSpace);
				PositionsRight[3]=PositionsRight[1]+new Vector3(ColumnSpace,0.0f,0.0f);
				PositionsRight[4]=PositionsRight[2]+new Vector3(ColumnSpace,0.0f,0.0f);
				PositionsRight[5]=new Vector3(Center.x+2f*ColumnSpace+SideDistance/2.0f-ColumnSpaceAdjust,Center.y,Center.z);
			}
		}

		public static int[] GetRow(int position)
		{
			if(Formation==BattleFormation.SixGrid)
			{
				int[] results=new int[3];
				int index=0;

				for(int i=0;i<3;i++)
				{
					for(int j=0;j<2;j++)
					{
						if(Matrix[i,j]==position)
						{
							index=j;
							break;
						}
					}
				}

				for(int i=0;i<3;i++)
				{
					results[i]=Matrix[i,index];
				}

				return results;
			}

			switch(position)
			{
				case 1:
				case 2:
					return new int[]{1,2};

				case 3:
				case 4:
					return new int[]{3,4};

				default:
					return new int[]{5};
			}
		}

		public static int[] GetColumn(int position)
		{
			if(Formation==BattleFormation.SixGrid)
			{
				int[] results=new int[2];
				int index=0;

				for(int i=0;i<3;i++)
				{
					for(int j=0;j<2;j++)
					{
						if((Matrix[i,j]%3)==(position%3))
						{
							results[index]=Matrix[i,j];
							index++;
						}
					}
				}

				return results;
			}

			switch(position)
			{
				case 1:
					return new int[]{1,3};

				case 2:
					return new int[]{2,4};

				case 3:
					return new int[]{3,5};

				case 4:
					return new int[]{4,5};

				default:
					return new int[]{5};
			}
		}

		public static int[] GetAll()
		{
			int[] results=new int[6];
			int index=0;

			for(int i=0;i<3;i++)
			{
				for(int j=0;j<2;j++)
				{
					results[index]=Matrix[i,j];
					index++;
				}
			}
			
			return results;
		}

		public static Vector3 GetLeftPosition(int index)
		{
			return PositionsLeft[index];
		}

		public static Vector3 GetRightPosition(int index)
		{
			return PositionsRight[index];
		}

		public static Vector3 GetLeftCenter()
		{
			if(Formation==BattleFormation.FiveStars)
			{
				Vector3 v3l=Center;
				v3l.x-=SideDistance/2.0f+Radius;
				return v3l;
			}

			Vector3 v3=Center;
			v3.x-=(SideDistance/2.0f+(ColumnSpace+ColumnSpaceAdjust)/2.0f);
			return v3;
		}

		public static Vector3 GetRightCenter()
		{
			if(Formation==BattleFormation.FiveStars)
			{
				Vector3 v3r=Center;
				v3r.x+=SideDistance/2.0f+Radius;
				return v3r;
			}

			Vector3 v3=Center;
			v3.x+=(SideDistance/2.0f+(ColumnSpace+ColumnSpaceAdjust)/2.0f);
			return v3;
		}

		private static readonly Vector3[] PositionsLeft=new Vector3[7];

		private static readonly Vector3[] PositionsRight=new Vector3[7];

		public static readonly int[,] Matrix=new int[,]{{1,4},{2,5},{3,6}};

		public static readonly int[] MatrixFiveStars=new int[]{5,4,2,1,3};
	}
}
