// SceneShader: the dojo walls and floor, lit by a point light, plus a glow map.
// (Placeholder written for the port. On DesktopGL, stubs/ContentTools' PlainEffectProcessor
// keeps these parameters and draws with one plain shader instead of the functions below.)

float4x4 World;
float4x4 View;
float4x4 Projection;

float3 LightPosition;
float FarClip = 4;
float AmbientLight = 0.8;
float LightIntensity = 5;

texture Texture;
texture GlowMap;

sampler TextureSampler = sampler_state
{
    Texture = <Texture>;
    MinFilter = Linear;
    MagFilter = Linear;
    MipFilter = Linear;
    AddressU = Wrap;
    AddressV = Wrap;
};

sampler GlowSampler = sampler_state
{
    Texture = <GlowMap>;
    MinFilter = Linear;
    MagFilter = Linear;
    AddressU = Clamp;
    AddressV = Clamp;
};

struct VertexOutput
{
    float4 Position : POSITION0;
    float2 TexCoord : TEXCOORD0;
    float3 WorldPosition : TEXCOORD1;
    float3 Normal : TEXCOORD2;
};

VertexOutput SceneVS(float4 position : POSITION0, float3 normal : NORMAL0, float2 texCoord : TEXCOORD0)
{
    VertexOutput output;
    float4 worldPosition = mul(position, World);
    output.Position = mul(mul(worldPosition, View), Projection);
    output.TexCoord = texCoord;
    output.WorldPosition = worldPosition.xyz;
    output.Normal = normalize(mul(normal, (float3x3)World));
    return output;
}

float4 ScenePS(VertexOutput input) : COLOR0
{
    float3 toLight = LightPosition - input.WorldPosition;
    float attenuation = saturate(1 - length(toLight) / (FarClip * 4));
    float diffuse = saturate(dot(normalize(toLight), normalize(input.Normal)));
    float light = AmbientLight + LightIntensity * diffuse * attenuation * attenuation * 0.1;
    float4 color = tex2D(TextureSampler, input.TexCoord);
    float4 glow = tex2D(GlowSampler, input.TexCoord);
    return float4(color.rgb * light + glow.rgb * glow.a, color.a);
}

technique Scene
{
    pass Pass0
    {
        VertexShader = compile vs_2_0 SceneVS();
        PixelShader = compile ps_2_0 ScenePS();
    }
}
