// Hurt overlay for HeroFeedbackOnScreen: _hurtIntensity reddens the picture toward its edges,
// _rIntensity adds a flat red tint; at 0 both leave the picture as it is.
Shader "Hidden/HeroHurt"
{
    Properties
    {
        _MainTex ("Texture", 2D) = "white" {}
        _hurtIntensity ("Hurt intensity", Float) = 0
        _rIntensity ("Red intensity", Float) = 0
    }
    SubShader
    {
        Cull Off ZWrite Off ZTest Always
        Pass
        {
            CGPROGRAM
            #pragma vertex vert_img
            #pragma fragment frag
            #include "UnityCG.cginc"

            sampler2D _MainTex;
            float _hurtIntensity;
            float _rIntensity;

            fixed4 frag (v2f_img i) : SV_Target
            {
                fixed4 col = tex2D(_MainTex, i.uv);
                float edge = saturate(length(i.uv - 0.5) * 2 * _hurtIntensity);
                col.rgb = lerp(col.rgb, fixed3(1, 0, 0), edge);
                col.r = saturate(col.r + _rIntensity);
                return col;
            }
            ENDCG
        }
    }
}
